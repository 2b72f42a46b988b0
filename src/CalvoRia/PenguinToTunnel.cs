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
        public PenguinToTunnel(GetRunSqlDataSetDelegate getRunSqlDataSetDelegate, 
            DoInTorlevikInstanceDelegate doInTorlevikInstanceDelegate,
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
            BaseCustomPage.getRunSqlDataSetDelegate = getRunSqlDataSetDelegate;
            BaseCustomPage.doInTorlevikInstanceDelegate = doInTorlevikInstanceDelegate;
            BackButtonPage.PreBackButtonPressed = preBackButtonPressedDelegate;
            BaseCustomPage.getThemeColorDelegate = getThemeColorDelegate;
            BaseCustomPage.jumpToBundleDelegate = jumpToBundleDelegate;
            BaseCustomPage.getVoucherDelegate = getVoucherDelegate;
            BaseCustomPage.getIdUserDelegate = getIdUserDelegate;
            BaseCustomPage.getNomUserDelegate = getNomUserDelegate;
            BaseCustomPage.getBaseUrlDelegate = getBaseUrlelegate;
            BaseCustomPage.getHttpClientDelegate = getHttpClientDelegate;
            BaseCustomPage.editSigDelegate = editSigDelegate;
            BaseCustomPage.editActionDelegate = editActionDelegate;
            BaseCustomPage.editBillingDelegate = editBillingDelegate;
        }

        //--------------------------------------------------------------------------------------------------
        public delegate void DelegateVoidNoParam();
        public delegate Task<(DataSet, string)> GetRunSqlDataSetDelegate(string reqSql, RunSqlDescriptor.Parameter[] parameters = null, bool fromCustomPage = false);
        public delegate Task<DoInTorlevikInstanceResult> DoInTorlevikInstanceDelegate(DoInTorlevikInstanceDescriptor doInTorlevikInstanceDescriptor);
        public delegate bool PreBackButtonPressedDelegate();
        public delegate Color GetThemeColorDelegate();
        public delegate Task<ContentPage> JumpToBundleDelegate(ContentPage pageFrom, string title, Guid bundleId, int step, RunSqlDescriptor.Parameter[] parameters, EventHandler pageAppearingFirstTime = null);
        public delegate Voucher GetVoucherDelegate();
        public delegate string StringNoParamDelegate();
        public delegate DalsaTia.HttpClient GetHttpClientDelegate(string url);
        public delegate Task<string> EditSigDelegate(EditSigDescriptor editSigDescriptor);
		public delegate Task<EditActionRet> EditActionDelegate(EditActionDescriptor editActionDescriptor);
        public delegate Task EditBillingDelegate(EditBillingDescriptor editBillingDescriptor);
	}
}
