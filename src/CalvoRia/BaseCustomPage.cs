/*
 * Base page for custom screens, and a static gateway through which such pages reach host services.
 * SQL queries, DoInMercatorInstance, bundle navigation, voucher and user data, HTTP clients and
 * the EditSig, EditAction and EditBilling editors are each backed by a static delegate field. That
 * field must be assigned before use. Wrapper methods throw ApplicationException when their
 * delegate is unset, while the property accessors return null or a default color instead.
 * Back-button handling works like BackButtonPage, without the static pre-handler.
 */
using ZalvoVex.PlatformMaui;
using static CalvoRia.PenguinToTunnel;
using CalvoRia.Classes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using ValreZo;
using static CalvoRia.RunSqlDescriptor;
using Microsoft.Maui.Controls;
using DalsaTia;
using Microsoft.Maui.Graphics;

namespace CalvoRia
{
  public class BaseCustomPage : ContentPage
  {
    /// <summary>
    /// Subscribing to this event takes over the back button: the handler runs and default
    /// navigation is skipped.
    /// </summary>
    public event EventHandler BackButtonPressed;

    /// <summary>
    /// Supplied through the constructor and left for derived pages; nothing in this class reads
    /// DataTable or Xaml.
    /// </summary>
    protected readonly DataTable DataTable;
    protected readonly string Xaml;

    /// <summary>
    /// These static delegates are shared by every page and start null; being internal, they can
    /// only be assigned from inside the assembly.
    /// </summary>
    internal static GetRunSqlDataSetDelegate GetRunSqlDataSetDelegate;
    internal static DoInMercatorInstanceDelegate DoInMercatorInstanceDelegate;
    internal static GetThemeColorDelegate GetThemeColorDelegate;
    internal static JumpToBundleDelegate JumpToBundleDelegate;
    internal static GetVoucherDelegate GetVoucherDelegate;
    internal static StringNoParamDelegate GetIdUser;
    internal static StringNoParamDelegate GetNomUser;
    internal static StringNoParamDelegate GetBaseUrl;
    internal static GetHttpClientDelegate GetHttpClientDelegate;
    internal static EditSigDelegate EditSigDelegate;
    internal static EditActionDelegate EditActionDelegate;
    internal static EditBillingDelegate EditBillingDelegate;

    protected override bool OnBackButtonPressed()
    {
      if (BackButtonPressed != null)
      {
        BackButtonPressed.Invoke(this, EventArgs.Empty);
        return true;
      }

      return base.OnBackButtonPressed();
    }

    public BaseCustomPage(DataTable dataTable, string xaml) : base()
    {
      Api.SetUseSafeArea(this);
      HideSoftInputOnTapped = true;

      this.DataTable = dataTable;
      this.Xaml = xaml;
    }

    public static async Task<GetRunSqlRet<DataSet>> GetRunSqlDataSet(string reqSql, Parameter[] parameters = null)
    {
      if (GetRunSqlDataSetDelegate == null)
        throw new ApplicationException("The method GetRunSqlDataSet runs only in CalvoRia !");

      // The third argument is always true here and in GetRunSqlData; the resulting ds and error
      // are repacked unchanged.
      var ret = await GetRunSqlDataSetDelegate(reqSql, parameters, true);

      return new GetRunSqlRet<DataSet>(ret.ds, ret.error);
    }


    public static async Task<GetRunSqlRet<List<T>>> GetRunSqlData<T> (string reqSql, Parameter[] parameters = null)
    {
      if (GetRunSqlDataSetDelegate == null)
        throw new ApplicationException("The method GetRunSqlData runs only in CalvoRia !");

      var ret = await GetRunSqlDataSetDelegate(reqSql, parameters, true);

      if (ret.error != null)
        return new GetRunSqlRet<List<T>>(null, ret.error);

      // A batch yielding two result sets, for example two SELECT statements, gives Tables.Count 2
      // and this error instead of data; zero tables fails here too.
      if (ret.ds.Tables.Count != 1)
        return new GetRunSqlRet<List<T>>(null, "The query should return one DataTable only!");

      // Rows of the single table are enumerated as T through RowsEnumerable and materialised into
      // a list, with no error.
      return new GetRunSqlRet<List<T>>(ret.ds.Tables[0].RowsEnumerable<T>().ToList(), null);
    }

    /// <summary>
    /// Not async, so a missing delegate throws at the call itself rather than through the returned
    /// Task as in the two SQL methods; the later forwarding wrappers behave the same way.
    /// </summary>
    public static Task<DoInMercatorInstanceResult> DoInMercatorInstance(DoInMercatorInstanceDescriptor doInMercatorInstanceDescriptor)
    {
      if (DoInMercatorInstanceDelegate == null)
        throw new ApplicationException("The method DoInMercatorInstance runs only in CalvoRia !");

      return DoInMercatorInstanceDelegate(doInMercatorInstanceDescriptor);
    }

    /// <summary>
    /// Orange is the fallback both when no delegate is assigned and when it returns null.
    /// </summary>
    public static Color ThemeColor => GetThemeColorDelegate?.Invoke() ?? Colors.Orange;

    public static Task<ContentPage> JumpToBundle(ContentPage pageFrom, string title, Guid bundleId, int step,
      Parameter[] parameters, EventHandler pageAppearingFirstTime = null)
    {
      if (JumpToBundleDelegate == null)
        throw new ApplicationException("The method JumpToBundle runs only in CalvoRia !");

      return JumpToBundleDelegate(pageFrom, title, bundleId, step, parameters, pageAppearingFirstTime);
    }

    /// <summary>
    /// These accessors never throw: an unset delegate yields null, unlike the methods that raise
    /// ApplicationException.
    /// </summary>
    public static Voucher Voucher => GetVoucherDelegate?.Invoke();
    public static string IdUser => GetIdUser?.Invoke() ?? null;
    public static string NomUser => GetNomUser?.Invoke() ?? null;
    public static string BaseUrl => GetBaseUrl?.Invoke() ?? null;

    public static DalsaTia.HttpClient GetHttpClient(string url)
    {
      if (GetHttpClientDelegate == null)
        throw new ApplicationException("The method GetHttpClientDelegate runs only in CalvoRia !");

      return GetHttpClientDelegate(url);
    }

    public static Task<string> EditSig(EditSigDescriptor editSigDescriptor)
    {
      if (EditSigDelegate == null)
        throw new ApplicationException("The method EditSig runs only in CalvoRia !");

      return EditSigDelegate(editSigDescriptor);
    }

    public static Task<EditActionRet> EditAction(EditActionDescriptor editActionDescriptor)
    {
      if (EditActionDelegate == null)
        throw new ApplicationException("The method EditAction runs only in CalvoRia !");

      return EditActionDelegate(editActionDescriptor);
    }

    public static Task EditBilling(EditBillingDescriptor editBillingDescriptor)
    {
      if (EditBillingDelegate == null)
        throw new ApplicationException("The method EditBilling runs only in CalvoRia !");

      return EditBillingDelegate(editBillingDescriptor);
    }
  }
}
