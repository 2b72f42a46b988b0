/*
 * Keeps a public interop surface on which every operation throws ApplicationException, plus a
 * small handle wrapper for window ownership. Tunnel holds no working state. Its string fields,
 * _screen and UseBeginInvoke are never read or written inside the class; ThreadForm always yields
 * null and IsBusy always yields false. No call order matters, because no method does anything
 * before throwing, so callers that still invoke these members must catch ApplicationException
 * themselves. WindowWrapper is independent of Tunnel and only carries a raw window handle into
 * APIs that expect IWin32Window.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using MercatorApi;

namespace ZalvoVex
{
    /// <summary>
    /// Gestion du tunnel entre Mercator et .NET
    /// </summary>
    public class Tunnel
    {
        /// <summary>
        /// Plain public field with no reads or writes in this class; whatever a caller stores here
        /// is left untouched by every member below.
        /// </summary>
        public string pict_euro;
        public string pict_base;

        /// <summary>
        /// Like pict_euro and pict_base, this field and pict_q default to null and serve only as
        /// storage for outside code.
        /// </summary>
        public string pict_p;
        public string pict_q;

        /// <summary>
        /// Also unused by the class itself; it stays null unless a caller assigns it.
        /// </summary>
        public string pict_cpta;

        /// <summary>
        /// Exposes no form at all: the getter returns null on every call, so callers must treat a
        /// null form as the normal result.
        /// </summary>
        public Form ThreadForm
        {
            get {
                return null;
            }
        }
        /// <summary>
        /// Holds whatever window an outside caller stores; no member here reads it, and a
        /// WindowWrapper is one value that can be assigned.
        /// </summary>
        public IWin32Window _screen;
        /// <summary>
        /// Reports a constant false: no operation in this class can start work, so there is never
        /// anything to be busy with.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return false;
            }
        }
        
        /// <summary>
        /// Not consulted anywhere in Tunnel; changing it has no effect on any method.
        /// </summary>
        public bool UseBeginInvoke = false;       


        /// <summary>
        /// Fonction d'initialisation
        /// </summary>
        public Tunnel()
        {
            
        }
        /// <summary>
        /// Permet de passer, depuis Mercator, un objet FoxPro accessible par .NET
        /// </summary>
        /// <param name="FoxObject">Nom de l'objet (exemple "messages")</param>
        /// <returns>retourne vrai si aucune erreur</returns>
        public bool PassObject(Object FoxObject)
        {
            // Throws before looking at FoxObject, so the documented true result is never returned
            // and a null argument is not rejected separately.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
            
        }

        /// <summary>
        /// Permet de récupérer l'état des variables (String) venant de MERCATOR
        /// </summary>
        /// <param name="var1">Nom de la variable a récupérer</param>
        /// <returns>retourne la valeur de la variable</returns>
        public string EvalString(string var1)
        {
            // Every Eval getter follows this pattern: the variable name is ignored and
            // ApplicationException is thrown, so no typed value ever reaches the caller.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de récupérer l'état des variables (Integer) venant de MERCATOR
        /// </summary>
        /// <param name="var1">Nom de la variable a récupérer</param>
        /// <returns>retourne la valeur de la variable</returns>
        public int EvalInt(string var1)
        {
            // The int return type is never produced; a caller expecting a default such as zero
            // gets the exception instead.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de récupérer l'état des variables (Long) venant de MERCATOR
        /// </summary>
        /// <param name="var1">Nom de la variable a récupérer</param>
        /// <returns>retourne la valeur de la variable</returns>
        public Int64 EvalInt64(string var1)
        {
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de récupérer l'état des variables (Single) venant de MERCATOR
        /// </summary>
        /// <param name="var1">Nom de la variable a récupérer</param>
        /// <returns>retourne la valeur de la variable</returns>
        public Single EvalSingle(string var1)
        {
            // EvalSingle and EvalFloat share one return type, because float is the C# alias of
            // System.Single.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de récupérer l'état des variables (Single) venant de MERCATOR (Equivalant de EvalSingle)
        /// </summary>
        /// <param name="var1">Nom de la variable a récupérer</param>
        /// <returns>retourne la valeur de la variable</returns>
        public float EvalFloat(string var1)
        {
            // Neither this method nor EvalSingle forwards to the other; each throws on its own.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de récupérer l'état des variables (Double) venant de MERCATOR
        /// </summary>
        /// <param name="var1">Nom de la variable a récupérer</param>
        /// <returns>retourne la valeur de la variable</returns>
        public double EvalDouble(string var1)
        {
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de récupérer l'état des variables (Bool) venant de MERCATOR
        /// </summary>
        /// <param name="var1">Nom de la variable a récupérer</param>
        /// <returns>retourne la valeur de la variable</returns>
        public bool EvalBool(string var1)
        {
            // No bool default is returned, not even false; the exception is the only outcome.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de récupérer l'état des variables (DateTime) venant de MERCATOR
        /// </summary>
        /// <param name="var1">Nom de la variable a récupérer</param>
        /// <returns>retourne la valeur de la variable</returns>
        public DateTime EvalDateTime(string var1)
        {
            // Callers must not rely on receiving DateTime.MinValue or any other sentinel date
            // here.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de récupérer n'importe quel type de variable venant de MERCATOR
        /// </summary>
        /// <param name="var1">Nom de la variable</param>
        /// <returns>Retourne un object pouvant contenir tout type de variable</returns>
        public Object EvalObject(string var1)
        {
            // Even this catch-all getter gives no object back, null included.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");

        }

        /// <summary>
        /// Permet d'éxecuter un batch MERCATOR
        /// </summary>
        /// <param name="cmd">Nom du batch à executer</param>
        /// 
        public void DoCmd(string cmd)
        {
            // The three DoCmd overloads do not chain to one another; each throws directly. As a
            // result, checkLastError and forceSetForegroundWindow are never evaluated.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet d'éxecuter un batch MERCATOR
        /// </summary>
        /// <param name="cmd">Nom du batch à executer</param>
        /// <param name="checkLastError">contol LastError to avoid batch error</param>

        public void DoCmd(string cmd, bool checkLastError)
        {
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet d'éxecuter un batch MERCATOR
        /// </summary>
        /// <param name="cmd">Nom du batch à executer</param>
        /// <param name="checkLastError">contol LastError to avoid batch error</param>
        /// <param name="forceSetForegroundWindow"></param>
        public void DoCmd(string cmd, bool checkLastError, bool forceSetForegroundWindow)
        {
            // The exception is raised synchronously on the caller's thread, and nothing runs
            // before it.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet d'éxecuter un batch MERCATOR de manière asynchrone
        /// </summary>
        /// <param name="cmd">Nom du batch à executer</param>
        /// 
        public void DoCmdAsync(string cmd)
        {
            // No task, thread or timer is started. The exception surfaces immediately in the
            // caller rather than later on another thread.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }


        /// <summary>
        /// gestion des call Back à partir de MCSONET
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="timerName"></param>
        public void DoCmdAsync(string cmd, string timerName)
        {
            // timerName is neither stored nor checked before the throw.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet d'éxecuter un batch MERCATOR de manière asynchrone
        /// </summary>
        /// <param name="cmd">Nom du batch à executer</param>
        /// <param name="forceSetForegroundWindow">force the set foreground window</param>
        public void DoCmdAsync(string cmd, string timerName, bool forceSetForegroundWindow)
        {
            // No window is activated before the exception, whatever forceSetForegroundWindow
            // holds.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }


        /// <summary>
        /// Permet d'éxecuter une methode MERCATOR
        /// </summary>
        /// <param name="methode">Nom de la methode à executer</param>
        /// <param name="var1">Paramettre a passer</param>
        /// <returns></returns>
        public Object EvalMethod(string methode, string var1)
        {
            // Both EvalMethod overloads throw without invoking anything: the method named by
            // methode never runs and var1 is not passed on.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet d'éxecuter une methode MERCATOR
        /// </summary>
        /// <param name="methode">Nom de la methode à executer</param>
        /// <param name="var1">Paramettre a passer</param>
        /// <param name="var2">Paramettre a passer</param>
        /// <returns></returns>
        public Object EvalMethod(string methode, string var1, string var2)
        {
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet d'éxecuter une propriété
        /// </summary>
        /// <param name="var">Nom de la propriété</param>
        /// <returns></returns>
        public Object EvalProp(string var)
        {
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Affecte une valeur à une propriété
        /// </summary>
        /// <param name="var">Nom de la propriété</param>
        /// <param name="value">Valeur</param>
        /// <returns></returns>
        public Object SetProp(string var, object value)
        {
            // value is discarded and no property is assigned, so no state changes before the
            // exception; the declared Object result is never produced.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }


        /// <summary>
        /// Permet de lire la valeur d'une variable Chaine dans le fichier "var" de MERCATOR
        /// </summary>
        /// <param name="MemFile">Nom du fichier où lire</param>
        /// <param name="Var">Nom de la variable</param>
        /// <returns></returns>
        public string MemFileReadString(string MemFile, string Var)
        {
            // The MemFileRead readers ignore both the file name and the variable name, and open no
            // file before throwing.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de lire la valeur d'une variable Chaine dans le fichier "var" de MERCATOR
        /// </summary>
        /// <param name="MemFile">Nom du fichier où lire</param>
        /// <param name="Var">Nom de la variable</param>
        /// <returns></returns>
        public int MemFileReadInt32(string MemFile, string Var)
        {
            // No file is read and no conversion to Int32 is attempted.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// ermet de lire la valeur d'une variable Chaine dans le fichier "var" de MERCATOR
        /// </summary>
        /// <param name="MemFile">Nom du fichier où lire</param>
        /// <param name="Var">Nom de la variable</param>
        /// <returns></returns>
        public Int16 MemFileReadInt16(string MemFile, string Var)
        {
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de lire la valeur d'une variable Chaine dans le fichier "var" de MERCATOR
        /// </summary>
        /// <param name="MemFile">Nom du fichier où lire</param>
        /// <param name="Var">Nom de la variable</param>
        /// <returns></returns>
        public bool MemFileReadBoolean(string MemFile, string Var)
        {
            // A caller testing this flag gets an exception rather than false.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de lire les info dans une table XML s pur en faire un DataTable
        /// </summary>
        /// <param name="l_alias">ALIAS de la table</param>
        /// <returns></returns>
        public DataTable DataTableFromXml(string l_alias)
        {
            // No DataTable is created, empty or otherwise, and l_alias is ignored.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de lire les info dans une table XML pour en faire un DataSet
        /// </summary>
        /// <param name="l_alias">ALIAS de la table</param>
        /// <returns></returns>
        public DataSet DataSetFromXml(string l_alias)
        {
            // All DataSetFromXml overloads, from one alias up to five plus the array form, throw
            // without building a DataSet.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de lire les info dans une table XML pour en faire un DataSet
        /// </summary>
        /// <param name="les_alias"></param>
        /// <returns></returns>
        public DataSet DataSetFromXml(string[] les_alias)
        {
            // A null or empty les_alias makes no difference, because the method throws before
            // touching it.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de lire les info dans une table XML pour en faire un DataSet
        /// </summary>
        /// <param name="l_alias1"></param>
        /// <param name="l_alias2"></param>
        /// <returns></returns>
        public DataSet DataSetFromXml(string l_alias1, string l_alias2)
        {
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de lire les info dans une table XML pour en faire un DataSet
        /// </summary>
        /// <param name="l_alias1"></param>
        /// <param name="l_alias2"></param>
        /// <returns></returns>
        public DataSet DataSetFromXml(string l_alias1, string l_alias2, string l_alias3)
        {
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de lire les info dans une table XML pour en faire un DataSet
        /// </summary>
        /// <param name="l_alias1"></param>
        /// <param name="l_alias2"></param>
        /// <returns></returns>
        public DataSet DataSetFromXml(string l_alias1, string l_alias2, string l_alias3, string l_alias4)
        {
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de lire les info dans une table XML pour en faire un DataSet
        /// </summary>
        /// <param name="l_alias1"></param>
        /// <param name="l_alias2"></param>
        /// <returns></returns>
        public DataSet DataSetFromXml(string l_alias1, string l_alias2, string l_alias3, string l_alias4, string l_alias5)
        {
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de crée une table en Sql Server à partir d'un DataTable (par colonne) et retourne la commande pour créer le cursor Fox
        /// </summary>
        /// <param name="dt">DataTable de type SYSLIEU</param>
        /// <param name="l_alias">Nom du cursor a créer</param>
        /// <param name="primaryKey">Nom de la clef primaire</param>
        public string DataTableToCursorCmd(DataTable dt, string l_alias, string primaryKey)
        {
            // No table is created on any server and no command string is returned. dt, l_alias and
            // primaryKey are left untouched.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>        /// 
        /// Permet de crée un CURSOR Fox à partir d'un DataTable SYSLIEU
        /// </summary>
        /// <param name="dt">DataTable de type SYSLIEU</param>
        /// <param name="l_alias">Nom du cursor a créer</param>        /// <returns></returns>
        public void DataTableToCursor(DataTable dt, string l_alias, string primaryKey)
        {
            // dt is not enumerated, so its rows and columns are unchanged after the call.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>        /// 
        /// Permet de crée un CURSOR Fox à partir d'un DataTable SYSLIEU
        /// </summary>
        /// <param name="dt">DataTable de type SYSLIEU</param>
        /// <param name="l_alias">Nom du cursor a créer</param>        /// <returns></returns>
        public void DataSetToCursor(DataSet ds, string[] les_alias, string[] primaryKeys)
        {
            // The lengths of les_alias and primaryKeys are never compared; mismatched arrays
            // produce the same exception as matching ones.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>        /// 
        /// Permet de: 
        /// 1) Créer une table en Sql Server à partir d'un DataTable (par colonne) et retourne la commande pour créer le cursor Fox
        /// 2) Créer le cursor Fox à partir de la table SqlServer créee
        /// </summary>
        /// <param name="dt">DataTable de type SYSLIEU</param>
        /// <param name="l_alias">Nom du cursor a créer</param>
        /// <returns></returns>
        public bool DataTableToNewCursor(DataTable dt, string l_alias)
        {
            // Neither of the two steps described above starts, so no partial table or cursor can
            // be left behind.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }

        /// <summary>
        /// Permet de crée des varmémoires Fox à partir d'un DATAROW Syslieu (DT.syslieu.NewRow())
        /// </summary>
        /// <param name="dr">DataRow de type SYSLIEU</param>
        /// <returns></returns>
        public void ScatterMemVar(DataRow dr)
        {
            // dr is not read and no variables are created from its columns.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }
        /// <summary>
        /// Permet de crée des varmémoires Fox à partir d'un DATAROW Syslieu (DT.syslieu.NewRow())
        /// </summary>
        /// <param name="dr">DataRow de type SYSLIEU</param>
        /// <param name="cmdBefore">Commande à executer avant</param>
        /// <param name="cmdAfter">Commande à executer après</param>
        /// <returns></returns>
        public void ScatterMemVar(DataRow dr, string cmdBefore, string cmdAfter)
        {
            // cmdBefore and cmdAfter are never executed, so there is no before/after ordering to
            // keep.
            throw new ApplicationException("This method was only used by the deprecated Aruba version!");
        }
    }

    /// <summary>
    /// Permet de créer un W>wrapper autour de la classe Fox membre de la class Tunnel. En effet, cette DLL NE DEVRAIT PAS être mandante de classes provenant du 'monde' Fox
    /// </summary>
    public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// WindowWrapper lets a bare window handle be passed where Windows Forms expects an
        /// IWin32Window, such as the owner argument of Form.ShowDialog. The handle has no setter,
        /// so it is fixed for the wrapper's lifetime.
        /// </summary>
        private IntPtr _hwnd;

        /// <summary>
        /// Costructeur d e la classe
        /// </summary>
        /// <param name="handle"></param>
        public WindowWrapper(IntPtr handle)
        {
            // Stored exactly as given. The wrapper never checks that the handle refers to a live
            // window and never releases it.
            _hwnd = handle;
        }

        /// <summary>
        /// Handle
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                // Returns the value passed to the constructor, which is all IWin32Window requires.
                return _hwnd;
            }
        }
    }
}
