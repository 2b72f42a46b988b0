#if ANDROID
using Android.Widget;
#endif
using MercatorApi;
using ValreZo;
using Microsoft.Maui.Controls;
using System;
using System.Linq;
using static MercatorApi.Api;

namespace CalvoRia.Controls
{
    public class ListViewInModal : Microsoft.Maui.Controls.ListView
    {
        private ViewCell _selectedViewCell;
        private Page _parentPage;

        public ListViewInModal() : base(ListViewCachingStrategy.RetainElement) { }
        public ListViewInModal(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy) { }

        protected override void SetupContent(Cell cell, int index)
        {
            cell.Tapped -= Cell_Tapped;
            cell.Tapped += Cell_Tapped;
            base.SetupContent(cell, index);
        }

        private void Cell_Tapped(object sender, EventArgs e)
        {
            _selectedViewCell = sender as ViewCell;
        }

#if ANDROID
        protected override void OnHandlerChanging(HandlerChangingEventArgs args)
        {
            base.OnHandlerChanging(args);

            if (args.OldHandler?.PlatformView is Android.Widget.ListView oldLv)
            {
                oldLv.ItemLongClick -= Lv_ItemLongClick;
            }
        }

        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();

            if (Handler?.PlatformView is Android.Widget.ListView lv)
            {
                _parentPage = this.FindParentPage();
                if (_parentPage != null)
                {
                    lv.LongClickable = true;
                    lv.ItemLongClick += Lv_ItemLongClick;
                }
            }
        }

        private async void Lv_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            _selectedViewCell = null;
            NotifyRowTapped(e.Position - 1, null);
            if (_selectedViewCell?.ContextActions?.Any(ca => ca.IsEnabled) == true)
            {
                string LE_titre = _selectedViewCell.ContextActions.FirstOrDefault(ca => ca.IsEnabled && ca.IsDestructive)?.Text;
                string[] LES_items = _selectedViewCell.ContextActions.Where(ca => ca.IsEnabled && !ca.IsDestructive).Select(ca => ca.Text).ToArray();
                string LE_itemChoisi = await _parentPage.DisplayActionSheet("", Iif_langue(ApiLangue, IifLangueEnum.Cancel), LE_titre, LES_items);
                var LE_ca = _selectedViewCell.ContextActions.FirstOrDefault(ca => ca.Text == LE_itemChoisi);
                if (LE_ca != null)
                {
                    var LE_met = typeof(MenuItem).GetMethod("OnClicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                    LE_met?.Invoke(LE_ca, null);
                }
            }
            e.Handled = true;
            _selectedViewCell = null;
        }
#endif
    }
}
