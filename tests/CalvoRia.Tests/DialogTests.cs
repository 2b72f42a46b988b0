/*
 * These tests drive each dialog of Dialogs as a user would. A dialog is started without being
 * awaited, and Client.Modal waits for its page. The test then fills or clicks controls found by
 * type or text, and only then awaits the task for the answer. Cancel buttons are found by the
 * Iif_langue text of the API's language, so the tests follow that setting. Focus is set and
 * cleared on entries before answering, so their focus handling runs first.
 */
using CalvoRia.Controls;
using Xunit;
using Button = Microsoft.Maui.Controls.Button;
using Entry = Microsoft.Maui.Controls.Entry;
using DatePicker = Microsoft.Maui.Controls.DatePicker;

namespace CalvoRia.Tests;

/// <summary>
/// The dialogs as the pages call them: each pushes its page over the main page, the test answers it
/// as the user would, and the dialog's task gives the answer.
/// </summary>
[Collection("client")]
public class DialogTests(Client client)
{
    /// <summary>
    /// Finds the button by its exact text and raises its Clicked event. First throws if no button
    /// matches.
    /// </summary>
    static void click(Page page, string text) => Client.Find<Button>(page, b => b.Text == text).SendClicked();

    [Fact]
    public async Task AStringIsAskedAndAnsweredOrCancelled()
    {
        var asking = Dialogs.AskString(client.MainPage, "Reference?", "abc", upperCase: true);
        Page page = await client.Modal();
        Assert.Equal("Reference?", Client.Find<Label>(page).Text);
        Entry entry = Client.Find<Entry>(page);
        Assert.Equal("abc", entry.Text);
        entry.Text = "ref-12";
        ((IView)entry).IsFocused = true;
        ((IView)entry).IsFocused = false;
        // With upperCase true, the answer comes back upper-cased although the entry held lower
        // case.
        click(page, "OK");
        Assert.Equal("REF-12", await asking);

        asking = Dialogs.AskString(client.MainPage, "Reference?");
        // Cancel gives null and closes the page.
        click(await client.Modal(), MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, MercatorApi.IifLangueEnum.Cancel));
        Assert.Null(await asking);
        Assert.Empty(client.MainPage.Navigation.ModalStack);
    }

    [Fact]
    public async Task ADateAndTimeIsAsked()
    {
        // The TimePicker shows the default to the minute, so the 15 seconds are dropped.
        var asking = Dialogs.AskDateTime(client.MainPage, "Delivery?", new DateTime(2026, 12, 1, 8, 30, 15), withTime: true);
        Page page = await client.Modal();
        Assert.Equal(new DateTime(2026, 12, 1), Client.Find<DatePicker>(page).Date);
        Assert.Equal(new TimeSpan(8, 30, 0), Client.Find<TimePicker>(page).Time);
        Client.Find<DatePicker>(page).Date = new DateTime(2026, 12, 24);
        click(page, "OK");
        // Only the date was changed. The answer combines the new date with the picker's 8:30, so
        // the seconds are lost.
        Assert.Equal(new DateTime(2026, 12, 24, 8, 30, 0), await asking);
    }

    [Fact]
    public async Task ADecimalIsAskedAndItsEntryKeepsItsDecimals()
    {
        // The entry uses the current culture's separator, so every expected text is built with it.
        string separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        var asking = Dialogs.AskDecimal(client.MainPage, "Quantity?", 2, 1.5m);
        Page page = await client.Modal();
        DecimalEntry entry = Client.Find<DecimalEntry>(page);
        Assert.Equal("1" + separator + "5", entry.Text);

        // With 2 decimals allowed, the third typed digit is dropped at once: 12.345 becomes 12.34.
        entry.Text = "12" + separator + "345";
        Assert.Equal("12" + separator + "34", entry.Text);
        // The letter is turned into the separator, giving 7 and 5 around it.
        entry.Text = "7a5";
        Assert.Equal("7" + separator + "5", entry.Text);
        entry.Text = "12" + separator + "34";
        ((IView)entry).IsFocused = true;
        ((IView)entry).IsFocused = false;
        // Completed ends the dialog without a click, and the answer is the parsed 12.34.
        entry.SendCompleted();
        Assert.Equal(12.34m, await asking);

        // a default with more decimals than two is shown whole and given back as it is
        asking = Dialogs.AskDecimal(client.MainPage, "Rate?", 4, 0.1875m);
        page = await client.Modal();
        Assert.Equal("0" + separator + "1875", Client.Find<DecimalEntry>(page).Text);
        click(page, "OK");
        Assert.Equal(0.1875m, await asking);
        // Ask2Decimals takes a decimal count and a default for each value, and OK returns both
        // defaults as an array.
        var both = Dialogs.Ask2Decimals(client.MainPage, "Position?", 4, 4, 50.8503m, 4.3517m);
        click(await client.Modal(), "OK");
        Assert.Equal(new[] { 50.8503m, 4.3517m }, await both);
    }

    /// <summary>
    /// One line from (10,10) to (200,100), so the pad has something to render.
    /// </summary>
    class Stroke : CommunityToolkit.Maui.Core.Views.IDrawingLine
    {
        public System.Collections.ObjectModel.ObservableCollection<PointF> Points { get; } = [new(10, 10), new(200, 100)];
    }

    [Fact]
    public async Task ASignatureDrawnOnTheTouchPadBecomesTheImageAtItsSize()
    {
        var image = new EditableImage { PhotoAction = Enums.PhotoActionEnum.TouchPad, MaxWidth = 320, MaxHeight = 240 };
        await client.MainPage.Navigation.PushAsync(new ContentPage { Content = image });
        image.ButtonEdit.SendClicked();
        Page pad = await client.Modal();
        var drawing = Client.Find<CommunityToolkit.Maui.Views.DrawingView>(pad);
        // The pad is laid out as 400 by 200, a 2:1 ratio. Fitted into 320 by 240, it becomes 320
        // by 160, as asserted below.
        drawing.Layout(new Rect(0, 0, 400, 200));
        drawing.Lines.Add(new Stroke());
        ((IMenuItemController)pad.ToolbarItems.Last()).Activate();
        // Bytes are set only after the pad is closed, so the test polls every 20 ms, for at most
        // about two seconds.
        for (int i = 0; i < 100 && image.Bytes == null; i++)
            await Task.Delay(20);
        using var signature = SkiaSharp.SKBitmap.Decode(image.Bytes);
        Assert.Equal((320, 160), (signature.Width, signature.Height));
        Assert.True(image.IsImageSignature);
        await client.MainPage.Navigation.PopAsync();
    }

    [Fact]
    public async Task AQuestionIsAnsweredYesOrLeftToCancelAndALongTextIsShared()
    {
        // Only one answer is queued, and the first alert takes it as yes. The second alert finds
        // none and comes back false.
        MauiHost.Alerts.Answers.Enqueue(MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, MercatorApi.IifLangueEnum.Yes));
        Assert.True(await Dialogs.AnswerYesNo(client.MainPage, "Print the ticket?"));
        Assert.False(await Dialogs.AnswerYesNo(client.MainPage, "Print a copy?"));
        // The recorded alert has nothing before the bar and the question after it.
        Assert.Equal("|Print a copy?", MauiHost.Alerts.Shown.Last());

        var showing = Dialogs.ShowLargeString(client.MainPage, "Ticket 42", "line 1", allowShare: true);
        ((IMenuItemController)(await client.Modal()).ToolbarItems.First()).Activate();
        // The first toolbar item shares the text with its title, which is offered because
        // allowShare is true. Awaiting the task waits until that item has been handled.
        await showing;
        var shared = Assert.IsType<Microsoft.Maui.ApplicationModel.DataTransfer.ShareTextRequest>(MauiHost.Alerts.Shared.Last());
        Assert.Equal(("line 1", "Ticket 42"), (shared.Text, shared.Title));
    }

    [Fact]
    public async Task AnItemIsChosenInAList()
    {
        var choosing = Dialogs.AskList(client.MainPage, "Depot?", new[] { "D1", "D2", "D3" });
        Page page = await client.Modal();
        // Setting SelectedItem ends the list dialog with that value.
        Client.Find<CollectionView>(page).SelectedItem = "D2";
        Assert.Equal("D2", await choosing);

        choosing = Dialogs.AskList(client.MainPage, "Depot?", new[] { "D1" });
        click(await client.Modal(), MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, MercatorApi.IifLangueEnum.Cancel));
        Assert.Null(await choosing);
    }

    [Fact]
    public async Task TheErrorsPageListsTheLoggedErrorsAndShowsOne()
    {
        // A plain text file in the app folder is not listed; only the logged exception makes an
        // entry.
        File.WriteAllText(Path.Combine(client.AppFolder, "document.txt"), "not an error");
        ZalvoVex.PlatformMaui.Api.LogException("Sync", new InvalidOperationException("No network"));

        await Dialogs.ShowError(client.MainPage);
        Page page = await client.Modal();
        var list = Client.Find<CollectionView>(page);
        FileInfo error = Assert.Single(((IEnumerable<FileInfo>)list.ItemsSource));
        list.SelectedItem = error;
        // Choosing an error pushes a second modal page above the list, holding the logged text
        // with its context name first.
        Page shown = await client.Modal(2);
        Assert.StartsWith("Sync", Client.Find<Label>(shown).Text);
        Assert.Contains("No network", Client.Find<Label>(shown).Text);
        ((IMenuItemController)shown.ToolbarItems.Last()).Activate();
        // Closing the detail page by its toolbar item leaves the list page, which is popped here
        // so no modal page remains.
        await client.MainPage.Navigation.PopModalAsync();
        Assert.Empty(client.MainPage.Navigation.ModalStack);
    }
}
