/*
 * Loads a sale document with two lines through EditBilling and checks the customizer's hooks.
 * OnInit sees the lines, OnBeforeSave cancels while the gift-card entry is empty, and
 * OnAfterSaveAsync counts saves. EditBillingPage.Customizer is a factory that receives the page's
 * parameters, so the test keeps the instance it builds.
 */
using CalvoRia.Classes;
using CalvoRia.EditCustomizers;
using Xunit;

namespace CalvoRia.Tests;

/// <summary>
/// A billing document opened by a page (BaseCustomPage.EditBilling), edited and validated, with a
/// customizer as a customer writes one: it reads the document at init and refuses to save while the
/// gift-card field is empty.
/// </summary>
[Collection("client")]
public class EditTests(Client client)
{
    class GiftCardRequired(BaseEditBillingCustomizer.ConstructorParams constructorParams) : BaseEditBillingCustomizer(constructorParams)
    {
        /// <summary>
        /// Stays -1 until OnInit runs, so a call that saw no lines can't be mistaken for no call.
        /// </summary>
        public int LinesAtInit = -1;
        public int Saved;

        public override void OnInit(InitEventArgs e) => LinesAtInit = Lignes.Rows.Count;

        /// <summary>
        /// Reads the value of the control bound to boncadeau. A blank value sets CancelSave, so the
        /// save is skipped.
        /// </summary>
        public override void OnBeforeSave(BeforeSaveEventArgs e) =>
            e.CancelSave = string.IsNullOrWhiteSpace((string)Controls.Single(c => c.Source == "boncadeau").Value);

        public override Task OnAfterSaveAsync(AfterSaveEventArgs e)
        {
            Saved++;
            return Task.CompletedTask;
        }
    }

    [Fact]
    public async Task ABillingDocumentIsLoadedEditedAndValidatedThroughItsCustomizer()
    {
        // One header and two lines for V100. penguinpayterm is checked after the save, to show
        // that a field nobody edited keeps its value.
        Assert.Null((await BaseCustomPage.GetRunSqlDataSet("insert into PIEDS_V (id, boncadeau, penguinpayterm) values ('V100', '', 'P1'); insert into LIGNES_V (id, tot_net_ti) values ('V100', 10); insert into LIGNES_V (id, tot_net_ti) values ('V100', 5.5)")).Error);
        GiftCardRequired customizer = null;
        EditBillingPage.Customizer = p => customizer = new GiftCardRequired(p);

        await BaseCustomPage.EditBilling(new EditBillingDescriptor(client.MainPage) { BillingTypeVA = Enums.TypeVAEnum.V, BillingId = "V100", BillingJournal = "VEN", BillingPiece = 100 });
        var page = Assert.IsType<EditBillingPage>(client.Window.Page.Navigation.NavigationStack.Last());
        Assert.Equal(2, customizer.LinesAtInit);
        Assert.DoesNotContain(page.GetVisualTreeDescendants().OfType<Controls.Entry>(), e => e.Source == "id"); // the key isn't edited
        Assert.Equal("VEN", customizer.BillingJournal);
        Assert.False(customizer.IsModified);

        // With the gift card empty, Validate returns false: nothing is saved and the page stays on
        // top.
        Assert.False(await page.Validate());
        Assert.Equal(0, customizer.Saved);
        Assert.Same(page, client.Window.Page.Navigation.NavigationStack.Last());

        var giftCard = Client.Find<Controls.Entry>(page, e => e.Source == "boncadeau");
        // Typing into the bound entry marks the customizer as modified.
        giftCard.Text = "GC-77";
        Assert.True(customizer.IsModified);
        // The save now passes: Validate returns true, OnAfterSaveAsync runs once, and the page is
        // popped back to the main page.
        Assert.True(await page.Validate());
        Assert.Equal(1, customizer.Saved);
        Assert.IsType<MainPage>(client.Window.Page.Navigation.NavigationStack.Last());
        var saved = await BaseCustomPage.GetRunSqlDataSet("select boncadeau, penguinpayterm from PIEDS_V where id = 'V100'");
        Assert.Equal(("GC-77", "P1"), ((string)saved.Result.Tables[0].Rows[0][0], (string)saved.Result.Tables[0].Rows[0][1]));
    }
}
