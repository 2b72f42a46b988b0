/*
 * Wires a host's services into the CalvoRia pages. The constructor stores each supplied delegate
 * in a static field: twelve on BaseCustomPage and the back-button one on BackButtonPage. The
 * nested delegate types define their signatures. Because the fields are static, every page shares
 * them, and a later instance replaces the delegates an earlier one set. CalvoRiaClient.K and J
 * throw while GetRunSqlDataSetDelegate is null, so they depend on this constructor having run.
 */
using System.Data;
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using DalsaTia;
using CalvoRia.Classes;
using ZalvoVex;

namespace CalvoRia {
    public class PenguinToTunnel {
        /// <summary>
        /// Arguments are stored as given, null included; no check is made here.
        /// </summary>
        public PenguinToTunnel(GetRunSqlDataSetDelegate getRunSqlDataSetDelegate, 
            DoInMercatorInstanceDelegate doInMercatorInstanceDelegate,
            PreBackButtonPressedDelegate preBackButtonPressedDelegate,
            GetThemeColorDelegate getThemeColorDelegate,
            JumpToBundleDelegate jumpToBundleDelegate,
            GetVoucherDelegate getVoucherDelegate,
            StringNoParamDelegate getIdUserDelegate,
            StringNoParamDelegate getNomUserDelegate,
            StringNoParamDelegate getBaseUrlelegate,
            GetHttpClientDelegate getHttpClientDelegate,
            EditSigDelegate editSigDelegate,
            EditActionDelegate editActionDelegate,
            EditBillingDelegate editBillingDelegate) {
            BaseCustomPage.GetRunSqlDataSetDelegate = getRunSqlDataSetDelegate;
            BaseCustomPage.DoInMercatorInstanceDelegate = doInMercatorInstanceDelegate;
            BackButtonPage.PreBackButtonPressed = preBackButtonPressedDelegate;
            BaseCustomPage.GetThemeColorDelegate = getThemeColorDelegate;
            BaseCustomPage.JumpToBundleDelegate = jumpToBundleDelegate;
            BaseCustomPage.GetVoucherDelegate = getVoucherDelegate;
            BaseCustomPage.GetIdUser = getIdUserDelegate;
            BaseCustomPage.GetNomUser = getNomUserDelegate;
            BaseCustomPage.GetBaseUrl = getBaseUrlelegate;
            BaseCustomPage.GetHttpClientDelegate = getHttpClientDelegate;
            BaseCustomPage.EditSigDelegate = editSigDelegate;
            BaseCustomPage.EditActionDelegate = editActionDelegate;
            BaseCustomPage.EditBillingDelegate = editBillingDelegate;
        }

        //--------------------------------------------------------------------------------------------------
        public delegate void DelegateVoidNoParam();
        /// <summary>
        /// Takes a SQL text, optional named parameters and the fromCustomPage flag, and returns a
        /// DataSet with an error string in one tuple. The same inputs appear as properties on
        /// RunSqlDescriptor.
        /// </summary>
        public delegate Task<(DataSet ds, string error)> GetRunSqlDataSetDelegate(string reqSql, RunSqlDescriptor.Parameter[] parameters = null, bool fromCustomPage = false);
        public delegate Task<DoInMercatorInstanceResult> DoInMercatorInstanceDelegate(DoInMercatorInstanceDescriptor doInMercatorInstanceDescriptor);
        public delegate bool PreBackButtonPressedDelegate();
        public delegate Color GetThemeColorDelegate();
        /// <summary>
        /// Receives the page to leave from, a title, a bundle Guid, a step number and parameters;
        /// the pageAppearingFirstTime handler may be omitted.
        /// </summary>
        public delegate Task<ContentPage> JumpToBundleDelegate(ContentPage pageFrom, string title, Guid bundleId, int step, RunSqlDescriptor.Parameter[] parameters, EventHandler pageAppearingFirstTime = null);
        public delegate Voucher GetVoucherDelegate();
        public delegate string StringNoParamDelegate();
        public delegate DalsaTia.HttpClient GetHttpClientDelegate(string url);
        public delegate Task<string> EditSigDelegate(EditSigDescriptor editSigDescriptor);
		public delegate Task<EditActionRet> EditActionDelegate(EditActionDescriptor editActionDescriptor);
        public delegate Task EditBillingDelegate(EditBillingDescriptor editBillingDescriptor);
	}
}
