using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace CalvoRia.EditCustomizers
{
    // Extension methods that safely call the event methods of the edit customizers.
    // Any exception raised by a customizer is displayed in a dialog and the event parameter class is still returned.
    public static class Extensions
    {
        // Safely call OnCloseNoSave event method
        //
        // Arguments :
        //  page : in order to display a dialog
        //
        // Returns :
        //  the BaseEditCustomizer.CloseNoSaveEventArgs event parameter class
        public static async Task<BaseEditCustomizer.CloseNoSaveEventArgs> CloseNoSaveSafe(this BaseEditCustomizer customizer, Page page)
        {
            BaseEditCustomizer.CloseNoSaveEventArgs e = new BaseEditCustomizer.CloseNoSaveEventArgs();
            try
            {
                customizer.OnCloseNoSave(e);
                await customizer.OnCloseNoSaveAsync(e);
            }
            catch (Exception ex)
            {
                Dialogs.StopException(page, ex, "Customizer OnCloseNoSave");
            }
            return e;
        }

        // Safely call OnBeforeSave event method
        //
        // Arguments :
        //  page : in order to display a dialog
        //
        // Returns :
        //  the BaseEditCustomizer.BeforeSaveEventArgs event parameter class
        public static async Task<BaseEditCustomizer.BeforeSaveEventArgs> BeforeSaveSafe(this BaseEditCustomizer customizer, Page page, Boolean forSaveOnly)
        {
            BaseEditCustomizer.BeforeSaveEventArgs e = new BaseEditCustomizer.BeforeSaveEventArgs(forSaveOnly);
            try
            {
                customizer.OnBeforeSave(e);
                await customizer.OnBeforeSaveAsync(e);
            }
            catch (Exception ex)
            {
                Dialogs.StopException(page, ex, "Customizer OnBeforeSave");
            }
            return e;
        }

        // Safely call OnAfterSave event method
        //
        // Arguments :
        //  page : in order to display a dialog
        //
        // Returns :
        //  the BaseEditCustomizer.AfterSaveEventArgs event parameter class
        public static async Task<BaseEditCustomizer.AfterSaveEventArgs> AfterSaveSafe(this BaseEditCustomizer customizer, Page page, bool forSaveOnly)
        {
            if (forSaveOnly) {
                // Make sure OnInit is launched
                try
                {
                    customizer.OnInit(new BaseEditCustomizer.InitEventArgs(true));
                    await customizer.OnInitAsync(new BaseEditCustomizer.InitEventArgs(true));
                }
                catch (Exception ex)
                {
                    Dialogs.StopException(page, ex, "Customizer OnInit");
                }
            }
            BaseEditCustomizer.AfterSaveEventArgs e = new BaseEditCustomizer.AfterSaveEventArgs(forSaveOnly);
            try
            {
                customizer.OnAfterSave(e);
                await customizer.OnAfterSaveAsync(e);
            }
            catch (Exception ex)
            {
                Dialogs.StopException(page, ex, "Customizer OnAfterSave");
            }
            return e;
        }


        // Safely call OnInsertingCustomerSupplier event method
        //
        // Arguments :
        //  page : in order to display a dialog
        //  entryCustomerSupplier : the customer or supplier entry
        //  tiers : the customer or supplier row
        //
        // Returns :
        //  the BaseEditBillingCustomizer.InsertingCustomerSupplierEventArgs event parameter class
        public static async Task<BaseEditBillingCustomizer.InsertingCustomerSupplierEventArgs> InsertingCustomerSupplierSafe(this BaseEditBillingCustomizer customizer, Page page, IEditEntry entryCustomerSupplier, DataRow tiers)
        {
            BaseEditBillingCustomizer.InsertingCustomerSupplierEventArgs e = new BaseEditBillingCustomizer.InsertingCustomerSupplierEventArgs(entryCustomerSupplier, tiers);
            try
            {
                customizer.OnInsertingCustomerSupplier(e);
                await customizer.OnInsertingCustomerSupplierAsync(e);
            }
            catch (Exception ex)
            {
                Dialogs.StopException(page, ex, "Customizer OnInsertingCustomerSupplier");
            }
            return e;
        }

        // Safely call OnBeforeInsertItem event method
        //
        // Arguments :
        //  page : in order to display a dialog
        //  entryArt : the item entry
        //  reqSql2 : sql query for getting lines
        //  params2   : query parameters
        //
        // Returns :
        //  the BaseEditCustomizerWithLines.BeforeInsertItemEventArgs event parameter class
        public static async Task<BaseEditCustomizerWithLines.BeforeInsertItemEventArgs> BeforeInsertItemSafe(this BaseEditCustomizerWithLines customizer, Page page, IEditEntry entryArt, string reqSql2, Dictionary<string, object> params2)
        {
            BaseEditCustomizerWithLines.BeforeInsertItemEventArgs e = new BaseEditCustomizerWithLines.BeforeInsertItemEventArgs(entryArt, reqSql2, params2);
            try
            {
                customizer.OnBeforeInsertItem(e);
                await customizer.OnBeforeInsertItemAsync(e);
            }
            catch (Exception ex)
            {
                Dialogs.StopException(page, ex, "Customizer OnBeforeInsertItem");
            }
            return e;
        }

        // Safely call OnAfterInsertItem event method
        //
        // Arguments :
        //  page : in order to display a dialog
        //  entryArt : the item entry
        //  item : row from which a line is being inserted
        //
        // Returns :
        //  the BaseEditCustomizerWithLines.AfterInsertItemEventArgs event parameter class
        public static async Task<BaseEditCustomizerWithLines.AfterInsertItemEventArgs> AfterInsertItemSafe(this BaseEditCustomizerWithLines customizer, Page page, IEditEntry entryArt, DataRow item)
        {
            BaseEditCustomizerWithLines.AfterInsertItemEventArgs e = new BaseEditCustomizerWithLines.AfterInsertItemEventArgs(entryArt, item);
            try
            {
                customizer.OnAfterInsertItem(e);
                await customizer.OnAfterInsertItemAsync(e);
            }
            catch (Exception ex)
            {
                Dialogs.StopException(page, ex, "Customizer OnAfterInsertItem");
            }
            return e;
        }

        // Safely call OnBeforeAddLine event method
        //
        // Arguments :
        //  page : in order to display a dialog
        //  entryArt : the item entry
        //  addLineButton : the add line button
        //  item : row from which a line is being inserted
        //
        // Return :
        //  the BaseEditCustomizerWithLines.BeforeAddLineEventArgs event parameter class
        public static async Task<BaseEditCustomizerWithLines.BeforeAddLineEventArgs> BeforeAddLineSafe(this BaseEditCustomizerWithLines customizer, Page page, IEditEntry entryArt, IEditAddLineButton addLineButton, DataRow item, IArtLiensDescriptor artLiensDescriptor = null)
        {
            BaseEditCustomizerWithLines.BeforeAddLineEventArgs e = new BaseEditCustomizerWithLines.BeforeAddLineEventArgs(entryArt, addLineButton, item, artLiensDescriptor);
            try
            {
                customizer.OnBeforeAddLine(e);
                await customizer.OnBeforeAddLineAsync(e);
            }
            catch (Exception ex)
            {
                Dialogs.StopException(page, ex, "Customizer OnBeforeAddLine");
            }
            return e;
        }

        // Safely call OnAfterAddLine event method
        //
        // Arguments :
        //  page : in order to display a dialog
        //  entryArt : the item entry
        //  addLineButton : the add line button
        //  item : row from which the line has been inserted
        //  ligne : the new line
        //
        // Returns :
        //  the BaseEditCustomizerWithLines.AfterAddLineEventArgs event parameter class
        public static async Task<BaseEditCustomizerWithLines.AfterAddLineEventArgs> AfterAddLineSafe(this BaseEditCustomizerWithLines customizer, Page page, IEditEntry entryArt, IEditAddLineButton addLineButton, DataRow item, DataRow ligne, IArtLiensDescriptor artLiensDescriptor = null)
        {
            BaseEditCustomizerWithLines.AfterAddLineEventArgs e = new BaseEditCustomizerWithLines.AfterAddLineEventArgs(entryArt, addLineButton, item, ligne, artLiensDescriptor);
            try
            {
                customizer.OnAfterAddLine(e);
                await customizer.OnAfterAddLineAsync(e);
            }
            catch (Exception ex)
            {
                Dialogs.StopException(page, ex, "Customizer OnAfterAddLine");
            }
            return e;
        }
        // Safely call BeforeChangeLine event method
        //
        // Arguments :
        //  page : in order to display a dialog
        //  columnToChange : column being changed
        //  ligne : the row that is changing
        //  newValue : the new requested value
        //
        // Returns :
        //  the BaseEditCustomizerWithLines.BeforeChangeLineEventArgs event parameter class
        public static async Task<BaseEditCustomizerWithLines.BeforeChangeLineEventArgs> BeforeChangeLineSafe(this BaseEditCustomizerWithLines customizer, Page page, string columnToChange, DataRow ligne, object newValue)
        {
            BaseEditCustomizerWithLines.BeforeChangeLineEventArgs e = new BaseEditCustomizerWithLines.BeforeChangeLineEventArgs(columnToChange, ligne, newValue);
            try
            {
                customizer.OnBeforeChangeLine(e);
                await customizer.OnBeforeChangeLineAsync(e);
            }
            catch (Exception ex)
            {
                Dialogs.StopException(page, ex, "Customizer OnBeforeChangeLine");
            }
            return e;
        }

        // Safely call AfterChangeLine event method
        //
        // Arguments :
        //  page : in order to display a dialog
        //  columnToChange : column being changed
        //  line : row being changed
        //  oldValue : value that has been changed
        //
        // Returns :
        //  the BaseEditCustomizerWithLines.AfterChangeLineEventArgs event parameter class
        public static async Task<BaseEditCustomizerWithLines.AfterChangeLineEventArgs> AfterChangeLineSafe(this BaseEditCustomizerWithLines customizer, Page page, string columnToChange, DataRow line, object oldValue)
        {
            BaseEditCustomizerWithLines.AfterChangeLineEventArgs e = new BaseEditCustomizerWithLines.AfterChangeLineEventArgs(columnToChange, line, oldValue);
            try
            {
                customizer.OnAfterChangeLine(e);
                await customizer.OnAfterChangeLineAsync(e);
            }
            catch (Exception ex)
            {
                Dialogs.StopException(page, ex, "Customizer OnAfterChangeLine");
            }
            return e;
        }

        // Safely call OnBeforeDeleteLine event method
        //
        // Arguments :
        //  page : in order to display a dialog
        //  ligne : the row being deleted
        //
        // Returns :
        //  the BaseEditCustomizerWithLines.BeforeDeleteLineEventArgs event parameter class
        public static async Task<BaseEditCustomizerWithLines.BeforeDeleteLineEventArgs> BeforeDeleteLineSafe(this BaseEditCustomizerWithLines customizer, Page page, DataRow ligne)
        {
            BaseEditCustomizerWithLines.BeforeDeleteLineEventArgs e = new BaseEditCustomizerWithLines.BeforeDeleteLineEventArgs(ligne);
            try
            {
                customizer.OnBeforeDeleteLine(e);
                await customizer.OnBeforeDeleteLineAsync(e);
            }
            catch (Exception ex)
            {
                Dialogs.StopException(page, ex, "Customizer OnBeforeDeleteLine");
            }
            return e;
        }

        // Safely call AfterDeleteLine event method
        //
        // Arguments :
        //  page : in order to display a dialog
        //
        // Returns :
        //  the BaseEditCustomizerWithLines.AfterDeleteLineEventArgs event parameter class
        public static async Task<BaseEditCustomizerWithLines.AfterDeleteLineEventArgs> AfterDeleteLineSafe(this BaseEditCustomizerWithLines customizer, Page page)
        {
            BaseEditCustomizerWithLines.AfterDeleteLineEventArgs e = new BaseEditCustomizerWithLines.AfterDeleteLineEventArgs();
            try
            {
                customizer.OnAfterDeleteLine(e);
                await customizer.OnAfterDeleteLineAsync(e);
            }
            catch (Exception ex)
            {
                Dialogs.StopException(page, ex, "Customizer OnAfterDeleteLine");
            }
            return e;
        }

    }
}
