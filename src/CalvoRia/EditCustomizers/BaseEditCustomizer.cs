using CalvoRia.Classes;
using System.Data;
using ValreZo;

namespace CalvoRia.EditCustomizers;

public abstract class BaseEditCustomizer
{
    protected Func<CommonDescriptor> commonDelegate;

    public Page Page
    {
        get { return commonDelegate().Page; }
    }

    public ActivityIndicator ActivityIndicator
    {
        get { return commonDelegate().ActivityIndicator; }
    }

    public List<IEditControl> Controls
    {
        get { return commonDelegate().Controls; }
    }

    public bool IsModified
    {
        get { return commonDelegate().IsModified; }
    }

    public bool IsReadOnly { get; protected set; } = false;

    /// <summary>
    /// Executes an sql query which should return one table only. 
    /// This table is returned in a list, each row being an instance of the element of the list.
    /// The column names are the fields names of the class T, in the same order.
    /// This function is intended to be used in BaseBundleCustomizer.BeforeBundleCreationAsync/BeforeBundleRunAsync/BeforeBundleCreationRunningAsync to initilize the bundle.
    /// See the current release of the BaseBundleCustomizer class for further details.
    /// </summary>
    /// <typeparam name="T">The type of the objects for which the query rows are converted from Dataset</typeparam>
    /// <param name="reqSql">The sql select returning one table only</param>
    /// <param name="parameters">Optionnal parameters to pass to the query. The reqSql string must contain the parameters names like @code,@dateDu ...</param>
    /// <returns>A list containing the objects resulting from the conversion of the data base sql select rows of type T</returns>
    public static async Task<GetRunSqlRet<List<T>>> GetRunSqlData<T>(string reqSql, RunSqlDescriptor.Parameter[] parameters = default)
    {
        if (BaseCustomPage.GetRunSqlDataSetDelegate == null) throw new ApplicationException("The method GetRunSqlData runs only in CalvoRia !");

        var res = await BaseCustomPage.GetRunSqlDataSetDelegate(reqSql, parameters, true);
        if (res.error != null) return new(default, res.error); else if (res.ds.Tables.Count != 1) return new(default, $"The query should return one DataTable only!");
        var l = res.ds.Tables[0].RowsEnumerable<T>();
        return new(l.ToList(), null);
    }

    public static async Task<GetRunSqlRet<DataSet>> GetRunSqlDataSet(string reqSql, RunSqlDescriptor.Parameter[] parameters = default)
    {
        if (BaseCustomPage.GetRunSqlDataSetDelegate == null) throw new ApplicationException("The method GetRunSqlDataSet runs only in CalvoRia !");
        var res = await BaseCustomPage.GetRunSqlDataSetDelegate(reqSql, parameters, true);
        return new(res.ds, res.error);
    }

    public static Task<DoInMercatorInstanceResult> DoInMercatorInstance(DoInMercatorInstanceDescriptor doInMercatorInstanceDescriptor)
    {
        if (BaseCustomPage.DoInMercatorInstanceDelegate == null) throw new ApplicationException("The method DoInMercatorInstance runs only in CalvoRia !");
        return BaseCustomPage.DoInMercatorInstanceDelegate(doInMercatorInstanceDescriptor);
    }

    public static Microsoft.Maui.Graphics.Color ThemeColor => BaseCustomPage.GetThemeColorDelegate?.Invoke() ?? Colors.Orange;

    /// <summary>
    /// Open the bunlde given as requested
    /// </summary>
    /// <param name="pageFrom">Not used now : reserved for futur use</param>
    /// <param name="title">The title of the popup window</param>
    /// <param name="bundleId">The bundleId to open as a popup</param>
    /// <param name="step">The step of the bundle to open. -1 means last step</param>
    /// <param name="parameters">Parameters to pass to the open pages of the popup.</param>
    /// <param name="pageAppearingFirstTime">Not used now : reserved for futur use</param>
    /// <returns>The ContentPage of the opened popup window</returns>
    public static Task<ContentPage> JumpToBundle(ContentPage pageFrom, string title, Guid bundleId, int step, RunSqlDescriptor.Parameter[] parameters, EventHandler pageAppearingFirstTime = null)
    {
        if (BaseCustomPage.JumpToBundleDelegate == null) throw new ApplicationException("The method JumpToBundle runs only in CalvoRia !");
        return BaseCustomPage.JumpToBundleDelegate(pageFrom, title, bundleId, step, parameters, pageAppearingFirstTime);
    }

    public Classes.Voucher Voucher { get => BaseCustomPage.GetVoucherDelegate?.Invoke(); }

    public string IdUser { get => BaseCustomPage.GetIdUser?.Invoke(); }

    public string NomUser { get => BaseCustomPage.GetNomUser?.Invoke(); }

    public string BaseUrl { get => BaseCustomPage.GetBaseUrl?.Invoke(); }

    public DalsaTia.HttpClient GetHttpClient(string url)
    {
        if (BaseCustomPage.GetHttpClientDelegate == null) throw new ApplicationException("The method GetHttpClientDelegate runs only in CalvoRia !");
        return BaseCustomPage.GetHttpClientDelegate(url);
    }

    /// <summary>
    /// This method may be overriden by heirs classes to implement specific processings.
    /// Those processing may be done synchronously (by overriding this sync method) or asynchronously (in that case, also overriding OnInitAsync overload).
    /// The general start up of the page is as follows:<br/>
    ///   - all the page elements are built<br/>
    ///   - for each edit control, if the corresponding field has a select sql statement (mandatory on ecb), this statement is executed and corresponding field value is filled in the edit control<br/>
    ///   - finaly this method is called. At that point, all control are ready to accept modifications<br/>
    /// </summary>
    public virtual void OnInit(InitEventArgs e) { }

    /// <summary>
    /// This method may be overriden by heirs classes to implement specific processings. See the OnInit method as the functionnal overview of the edit form start up.
    /// </summary>
    public virtual Task OnInitAsync(InitEventArgs e) => Task.CompletedTask;

    /// <summary>
    /// This method may be overriden by heirs classes to implement specific processings.
    /// Those processing may be done synchronously (by overriding this sync method) or asynchronously (in that case, also overriding OnCloseNoSaveAsync overload).
    /// The general closing mechanism of the page is as follows:<br/>
    ///   - each time an edit control is modified, the IsModified property of this instance turns true for the duration of the page edition<br/>
    ///   - when the page is closing, this method is called if the closed edit instance was modified and closeing was not done by the save action<br/>
    ///   - if the e.CancelClose value returned by this method is true, the closing action is canceled<br/>
    /// </summary>
    public virtual void OnCloseNoSave(CloseNoSaveEventArgs e) { }

    /// <summary>
    /// This method may be overriden by heirs classes to implement specific processings. See the onCloseNoSave method as the functionnal overview of the edit form at close.
    /// </summary>
    public virtual Task OnCloseNoSaveAsync(CloseNoSaveEventArgs e) => Task.CompletedTask;

    /// <summary>
    /// This method may be overriden by heirs classes to implement specific processings.
    /// Those processing may be done synchronously (by overriding this sync method) or asynchronously (in that case, also overriding OnBeforeSaveAsync overload).
    /// The general mechanism of the generation of the save command is as follows:<br/>
    ///   - each time an edit control is modified, the IsModified property of this instance turns true for the duration of the page edition<br/>
    ///   - when that property is true, the save button is enabled<br/>
    ///   - when the save action is launched, then this BeforeSave method is called and can intervene on every edit control. If the save command is intended to create a new instance, all key fields must be filled at that point<br/>
    ///   - if the e.CancelSave value returned by this method is true, the save action is canceled<br/>
    ///   - all the save statements are then generated in memory from all edit controls and the "SelectInsertSql" and the "UpdateSql" attributes of the TableDescriptor attribute of the edit controls<br/>
    /// </summary>
    public virtual void OnBeforeSave(BeforeSaveEventArgs e) { }

    /// <summary>
    /// This method may be overriden by heirs classes to implement specific processings. See the onBeforeSave method as the functionnal overview of the edit form saving.
    /// </summary>
    public virtual Task OnBeforeSaveAsync(BeforeSaveEventArgs e) => Task.CompletedTask;

    /// <summary>
    /// This method may be overriden by heirs classes to implement specific processings.
    /// Those processing may be done synchronously (by overriding this sync method) or asynchronously (in that case, also overriding OnAfterSaveAsync overload).
    /// The general mechanism of the generation of the save command is as follows:<br/>
    ///   - the OnBeforeSave is called<br/>
    ///   - all the save statements are generated in memory from all edit controls and the "SelectInsertSql" and the "UpdateSql" attributes of the TableDescriptor attribute of the edit controls<br/>
    ///   - all the save statements are executed in a transaction<br/>
    ///   - if the e.CancelSave value of the BeforeSave event is false, this AfterSave method is called<br/>
    ///   - the transaction is commited, unless the e.CancelSave value at BeforeSave event is true, this AfterSave method is called<br/>
    ///   - all the instances of edit controls are marked as unmodified (IsModified propertzy false)<br/>
    /// </summary>
    public virtual void OnAfterSave(AfterSaveEventArgs e) { }

    /// <summary>
    /// This method may be overriden by heirs classes to implement specific processings. See the onBeforeSave method as the functionnal overview of the edit form saving.
    /// </summary>
    public virtual Task OnAfterSaveAsync(AfterSaveEventArgs e) => Task.CompletedTask;

    public class InitEventArgs : EventArgs
    {
        public bool AfterSaveNoClose { get; }

        public InitEventArgs(bool afterSaveNoClose)
        {
            this.AfterSaveNoClose = afterSaveNoClose;
        }
    }

    protected BaseEditCustomizer()
    {
    }

    public class CloseNoSaveEventArgs : EventArgs
    {
        public bool CancelClose { get; set; } = false;

        public CloseNoSaveEventArgs()
        {
        }
    }

    public class BeforeSaveEventArgs : EventArgs
    {
        public bool ForSaveOnly { get; }

        public bool CancelSave { get; set; } = false;

        public BeforeSaveEventArgs(bool forSaveOnly)
        {
            this.ForSaveOnly = forSaveOnly;
        }
    }

    public class AfterSaveEventArgs : EventArgs
    {
        public bool ForSaveOnly { get; }

        public AfterSaveEventArgs(bool forSaveOnly)
        {
            this.ForSaveOnly = forSaveOnly;
        }
    }
}
