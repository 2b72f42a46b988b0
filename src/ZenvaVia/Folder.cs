/*
 * Wraps a late-bound COM folder object and reaches its members by name through Type.InvokeMember,
 * so no interop types are referenced at compile time. Add, AddContact and FindContact each fetch
 * the folder's Items collection fresh, call one method on it and release it in a finally block.
 * The COM object that comes back is handed to a new Item or Contact wrapper, which then owns it.
 * On failure these methods dispose this Folder, pass a four-language message with the exception
 * text to Api.Stop and return null. The read-only properties return null or -1 once the wrapped
 * object has been released.
 */
using System;
using TorlevikApi;


namespace ZenvaVia
{
    public class Folder : IDisposable
    {
        /// <summary>
        /// The wrapped COM folder. It is set by the constructor and cleared only by Dispose. Every
        /// member checks it or relies on the try/catch around it, because null is the only sign
        /// that the wrapper has been released.
        /// </summary>
        object objet_folder = null;

        /// <summary>
        /// Takes ownership of the passed reference. It is not checked for null, and a null argument
        /// gives a wrapper that behaves as if it were already disposed.
        /// </summary>
        public Folder(object _internalObject) { objet_folder = _internalObject; }

        /// <summary>
        /// Releases the COM reference once, then nulls the field so that a second Dispose call, or
        /// the Dispose inside a failing method, does nothing.
        /// </summary>
        public void Dispose()
        {
            if (objet_folder != null)
            {
                int i = System.Runtime.InteropServices.Marshal.ReleaseComObject(objet_folder);
                objet_folder = null;
            }
        }

     
        /// <summary>
        /// Creates an element with an argument-less Items.Add call and wraps it in a new Item that
        /// the caller must dispose. If the folder was already disposed, objet_folder.GetType()
        /// throws inside the try, so the catch path runs and the method returns null.
        /// </summary>
        public Item Add()
        {
            object item = null;
            try
            {
                item = objet_folder.GetType().InvokeMember("Items", System.Reflection.BindingFlags.GetProperty, null, objet_folder, null);
                object itemnew = item.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, item, null);
                if (itemnew == null) return null;
                return new Item(itemnew);
            }
            catch (Exception e)
            {
                // Any failure releases this Folder itself, so every later Add or Find fails the
                // same way and every property returns its null or -1 result.
                Dispose();
                Api.Stop(Api.Iif_langue(OutlookApplication.langue_applicative, "The system is unable to create a new outlook element in the folder","Le système ne peut pas créer un nouvel élément outlook dans le répertoire","Das System ist nicht in der Lage, ein neues Outlook in der Mappe Element zu erstellen","Il sistema non è in grado di creare un nuovo elemento Outlook nella Cartella") + " " + e.Message + (e.InnerException != null ? " (" + e.InnerException.Message : "")); 
                return null;
            }
            finally
            {
                // The Items collection is needed only to reach Add, so it is released here on both
                // the success and the failure path. The new element is not released here, because
                // its wrapper owns it.
                if (item != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(item);
            }
        }

        public Contact AddContact()
        {
            object item = null;
            try
            {
                item = objet_folder.GetType().InvokeMember("Items", System.Reflection.BindingFlags.GetProperty, null, objet_folder, null);
                // Unlike Add, this call passes the single argument 2 to Items.Add and wraps the
                // result as a Contact rather than an Item.
                object itemnew = item.GetType().InvokeMember("Add", System.Reflection.BindingFlags.InvokeMethod, null, item, new object[] { 2 });
              
                if (itemnew == null) return null;
                return new Contact(itemnew);
            }
            catch (Exception e)
            {
                Dispose();
                Api.Stop(Api.Iif_langue(OutlookApplication.langue_applicative, "The system is unable to create a new outlook contact in the folder","Le système ne peut pas créer un nouvel contact outlook dans le répertoire","Das System ist nicht in der Lage, ein neues Outlook Kontakt in der Mappe zu erstellen","Il sistema non è in grado di creare un nuovo contatto Outlook nella Folder") + " : " + e.Message + (e.InnerException != null ? " (" + e.InnerException.Message : "")); 
                return null;
            }
            finally
            {
                if (item != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(item);
            }
        }

        public Contact FindContact(string searchString)
        {
            object item = null;
            try
            {
                item = objet_folder.GetType().InvokeMember("Items", System.Reflection.BindingFlags.GetProperty, null, objet_folder, null);
                // The search string goes unchanged to Items.Find. A null match returns null
                // without running the error path.
                object itemnew = item.GetType().InvokeMember("Find", System.Reflection.BindingFlags.InvokeMethod, null, item, new object[] { searchString });
                if (itemnew == null) return null;
                return new Contact(itemnew);
            }
            catch (Exception e)
            {
                Dispose();
                Api.Stop(Api.Iif_langue(OutlookApplication.langue_applicative, "The find function is not accesible on the following folder", "La fonction find n'est pas accessible sur le répertoire","Die Ermittlung-Funktion wird nicht erreichbar auf der folgenden Mappe", "La funzione di ricerca non è accesibile sulla seguente cartella") + " : " + e.Message + (e.InnerException != null ? " (" + e.InnerException.Message : ""));
                return null;
            }
            finally
            {
                if (item != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(item);
            }
        }


        // PROPERTY
        public string Name
        {
            get
            {
                if (objet_folder == null) return null;
                object _value = objet_folder.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, objet_folder, null);
                  // A null value from the COM property would make ToString throw here, because
                  // these getters have no try/catch. The same holds for the string getters below.
                  return _value.ToString();
            }
        }

        public string EntryID
        {
            get
            {
                if (objet_folder == null) return null;
                object _value = objet_folder.GetType().InvokeMember("EntryID", System.Reflection.BindingFlags.GetProperty, null, objet_folder, null);
                return _value.ToString();
            }
        }

        public string DefaultMessageClass
        {
            get
            {
                if (objet_folder == null) return null;
                object _value = objet_folder.GetType().InvokeMember("DefaultMessageClass", System.Reflection.BindingFlags.GetProperty, null, objet_folder, null);
                return _value.ToString();
            }
        }

        public string Description
        {
            get
            {
                if (objet_folder == null) return null;
                object _value = objet_folder.GetType().InvokeMember("Description", System.Reflection.BindingFlags.GetProperty, null, objet_folder, null);
                return _value.ToString();
            }
        }

        public string FolderPath
        {
            get
            {
                if (objet_folder == null) return null;
                object _value = objet_folder.GetType().InvokeMember("FolderPath", System.Reflection.BindingFlags.GetProperty, null, objet_folder, null);
                return _value.ToString();
            }
        }


        public int DefaultItemType
        {
            get
            {
                // Returns -1 once the wrapper has been disposed, where the other getters return
                // null.
                if (objet_folder == null) return -1;
                object _value = objet_folder.GetType().InvokeMember("DefaultItemType", System.Reflection.BindingFlags.GetProperty, null, objet_folder, null);
                return Convert.ToInt32(_value);
            }
        }

        public Folder Parent
        {
            get
            {
                if (objet_folder == null) return null;
                object _value = objet_folder.GetType().InvokeMember("Parent", System.Reflection.BindingFlags.GetProperty, null, objet_folder, null);
                if (_value == null) return null;
                // Each read wraps the parent in a new Folder that owns that reference, so the
                // caller must dispose it. Disposing it does not affect this Folder.
                return new Folder(_value);
            }
        }



    }

}
