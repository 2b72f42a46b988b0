using System.Data.Common;
using System.Diagnostics;
using System.Reflection;

namespace MercatorController
{
    /// <summary>
    /// Allows defining a name for the dictionary
    /// </summary>
    public class SmartDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        #region - DELEGATES -
        public delegate TValue ChangeValueDelegate(TKey key, TValue value);
        #endregion

        #region - FIELDS -
        private string dictioName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ChangeValueDelegate changeValue;
        #endregion

        #region - PROPERTIES -
        public string Name
        {
            get
            {
                return dictioName;
            }
        }
        public ChangeValueDelegate ChangeValue
        {
            get { return changeValue; }
            private set { changeValue = value; }
        }
        #endregion

        #region - METHODES -
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Nom bindable dans le controller pour identifier le dictionnaire</param>
        public SmartDictionary(string name)
        {
            dictioName = name;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Nom bindable dans le controller pour identifier le dictionnaire</param>
        public SmartDictionary(string name, ChangeValueDelegate changeValue)
        {
            dictioName = name;
            ChangeValue = changeValue;
        }

        /// <summary>
        /// Indexeur par défaut pour les dictionnaires (remplace "dictio[key]")
        /// </summary>
        public new TValue this[TKey key]
        {
            get
            {
                if (ContainsKey(key))
                {
                    if (ChangeValue != null) return ChangeValue(key, base[key]);
                    return base[key];
                }

                else if (key.Equals("IDT_LOGO") && dictioName.StartsWith("ParamIdentif"))
                {
                    int sIdentif;
                    if (dictioName == "ParamIdentif") sIdentif = 1; else sIdentif = Int32.Parse(dictioName.Substring(12));
                    // Le code base64 du logo se trouve normalement dans la table PARAMSMEMO
                    string base64IdtindLogo = xFunctions.xLookUpString("PARAMSMEMO", "type", $"IDT{sIdentif}LOGO", "valeur");
                    if (string.IsNullOrEmpty(base64IdtindLogo))
                    {
                        // À défaut, on utilise l'image par défaut intégrée, encodée en base64
                        Assembly assembly = typeof(MercatorApi.Api).Assembly;
                        using (Stream stream = assembly.GetManifestResourceStream($"ZalvoVex.PlatformMaui.ErrorImage.png"))
                        {
                            using (MemoryStream ms = new())
                            {
                                stream.CopyTo(ms);
                                base64IdtindLogo = Convert.ToBase64String(ms.ToArray());
                            }
                        }
                    }
                    return (TValue)Convert.ChangeType(base64IdtindLogo, typeof(TValue));
                }
                else throw new KeyNotFoundException(string.Format("Unable to find the key \"{0}\" in dictionary \"{1}\" !", key.ToString(), dictioName));
            }
            set
            {
                base[key] = value;
            }
        }

        /// <summary>
        /// Removes the first pair keyValue and returns true
        /// or does nothing and returns false if the dictionary is empty
        /// </summary>
        public bool RemoveFirst()
        {
            if (this.Count == 0) return false;

            TKey keyToRemove = default(TKey);

            foreach (var key in this.Keys)
            {
                keyToRemove = key;
                break;
            }

            Remove(keyToRemove);

            return true;
        }

        /// <summary>
        /// Removes the last pair keyValue and returns true
        /// or does nothing and returns false if the dictionary is empty
        /// </summary>
        public bool RemoveLast()
        {
            if (this.Count == 0) return false;

            TKey keyToRemove = default(TKey);

            foreach (var key in this.Keys)
            {
                keyToRemove = key;
            }

            Remove(keyToRemove);

            return true;
        }
        #endregion
    }
}
