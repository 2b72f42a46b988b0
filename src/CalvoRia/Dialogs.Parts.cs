/*
 * The public entry points of the dialogs whose pages are built by the other Dialogs parts (the copy
 * with clear texts; Dialogs.cs is the copy whose texts are hidden, out of the build), and the members
 * those parts use and don't hold.
 */
using MercatorApi;

namespace CalvoRia;

public static partial class Dialogs
{
    /// <summary>
    /// When the message holds both the &lt;StopOnly&gt; and &lt;/StopOnly&gt; markers, it is
    /// replaced by what Api.StrExtract returns for them. The alert then has an empty title and a
    /// single OK button.
    /// </summary>
    public static Task Stop(Page page, string message)
    {
        if (message.Contains("<StopOnly>") && message.Contains("</StopOnly>"))
            message = Api.StrExtract(message, "<StopOnly>", "</StopOnly>");
        // The returned task ends when the user dismisses the alert, so callers can await it before
        // going on.
        return page.DisplayAlert("", message, "OK");
    }

    /// <summary>
    /// Passes an empty title to the full overload.
    /// </summary>
    public static void StopException(Page page, Exception ex) => StopException(page, ex, "");

    public static void StopException(Page page, Exception ex, string title)
    {
        // The alert is not awaited, so the exception is logged at once while the alert is still
        // shown. Only the first inner exception's message is added, after a newline. A null title
        // becomes empty for the alert but reaches the log as given.
        page.DisplayAlert(title ?? "", ex.Message + (ex.InnerException != null ? Environment.NewLine + ex.InnerException.Message : ""), "OK");
        ZalvoVex.PlatformMaui.Api.LogException(title, ex);
    }

    /// <summary>
    /// DisplayAlert with two buttons returns true for the accept button, here Yes.
    /// </summary>
    public static Task<bool> AnswerYesNo(Page page, string message) =>
        page.DisplayAlert("", message, Api.Iif_langue(Api.ApiLangue, IifLangueEnum.Yes), Api.Iif_langue(Api.ApiLangue, IifLangueEnum.No));

    public static Task<bool> AnswerOkCancel(Page page, string message) =>
        page.DisplayAlert("", message, "OK", Api.Iif_langue(Api.ApiLangue, IifLangueEnum.Cancel));

    /// <summary>
    /// Each Ask and Show entry builds its dialog and returns that dialog's Completion task, which
    /// ends when the dialog sets its result.
    /// </summary>
    public static Task ShowLargeString(Page page, string title, string message, bool popPageAfterClose = false, bool allowShare = false) =>
        new LargeStringDialog(page, title, message, popPageAfterClose, allowShare).Completion.Task;

    public static Task<string> AskString(Page page, string message, string defaultText = "", bool upperCase = false) =>
        new StringDialog(page, message, defaultText, upperCase).Completion.Task;

    public static Task<string[]> Ask2Strings(Page page, string message, string defaultText1 = "", string defaultText2 = "", bool upperCase = false) =>
        new TwoStringsDialog(page, message, defaultText1, defaultText2, upperCase).Completion.Task;

    public static Task<string> AskMemo(Page page, string message, string defaultText = "") =>
        new LargePromptDialog(page, message, defaultText).Completion.Task;

    public static Task<DateTime?> AskDateTime(Page page, string message, DateTime defaultValue, bool withTime = false) =>
        new DateTimeDialog(page, message, defaultValue, withTime).Completion.Task;

    public static Task<decimal?> AskDecimal(Page page, string message, int decimals, decimal defaultValue = 0) =>
        new DecimalEntryDialog(page, message, decimals, defaultValue).Completion.Task;

    public static Task<decimal[]> Ask2Decimals(Page page, string message, int decimals1, int decimals2, decimal defaultValue1 = 0, decimal defaultValue2 = 0) =>
        new TwoDecimalsDialog(page, message, decimals1, decimals2, defaultValue1, defaultValue2).Completion.Task;

    public static Task<T> AskList<T>(Page page, string message, IEnumerable<T> itemsSource, string bindedProperty = ".", T defaultValue = default) =>
        Choose(page, message, itemsSource, bindedProperty, defaultValue);

    public static Task<byte[]> ShowSignPad(Page page, Button button, string msg = null) =>
        new SignPadDialog(page, button, msg).Completion.Task;

    public static Task<bool> ShowFile(Page page, Button button, string fileName, string forcedTitle = null, bool popPageAfterClose = false, PenguinToTunnel.DelegateVoidNoParam delegateDisappearing = null, bool deleteFileAfter = false) =>
        new FileDialog(page, button, fileName, forcedTitle, popPageAfterClose, delegateDisappearing, deleteFileAfter).Completion.Task;

    /// <summary>
    /// Holds paths of PDF files waiting to be deleted. A concurrent bag lets them be added from any
    /// thread.
    /// </summary>
    internal static System.Collections.Concurrent.ConcurrentBag<string> filesPdfToDelete = new();

    /// <summary>
    /// TryTake drains the bag until it is empty. A delete that throws is swallowed and its path is
    /// not put back, so that file stays on disk and is no longer tracked.
    /// </summary>
    public static void DeletePdfFiles()
    {
        while (filesPdfToDelete.TryTake(out var file))
            try { File.Delete(file); } catch { }
    }

    private partial class DecimalEntryDialog
    {
        internal TaskCompletionSource<decimal?> Completion;
    }

    private partial class TwoDecimalsDialog
    {
        internal TaskCompletionSource<decimal[]> Completion;
    }

    private partial class SignPadDialog
    {
        internal TaskCompletionSource<byte[]> Completion;
    }

    private partial class LargeStringDialog
    {
        /// <summary>
        /// Created here, unlike the typed Completion fields above, so the task exists before the
        /// constructor pushes the page.
        /// </summary>
        internal TaskCompletionSource Completion = new();

        /// <summary>The text on a page of its own, closed by its toolbar or back, shared when allowed.</summary>
        internal LargeStringDialog(Page page, string title, string message, bool popPageAfterClose, bool allowShare)
        {
            // The state hands the parent page, this dialog, the text, the title and the pop flag
            // to ShareAndClose.
            var state = new DialogState { Parent = page, Dialog = this, Message = message, Title = title, PopPageAfterClose = popPageAfterClose };
            var textPage = new BackButtonPage { Title = title, Content = new ScrollView { Content = new Label { Text = message, Margin = new Thickness(10) } } };
            // Shared by the close button and the back button. It pops the modal text page,
            // completes the task, and only then, if asked, pops the calling page as well.
            EventHandler close = async (_, _) =>
            {
                await page.Navigation.PopModalAsync();
                Completion.SetResult();
                if (popPageAfterClose)
                    await page.Navigation.PopAsync();
            };
            // The share button exists only when allowShare is true. Its handler is the state's
            // ShareAndClose, not the close handler.
            if (allowShare)
            {
                var share = new ToolbarItem { IconImageSource = "download.png" };
                share.Clicked += (_, _) => state.ShareAndClose();
                textPage.ToolbarItems.Add(share);
            }
            var closeItem = new ToolbarItem { IconImageSource = "clear.png" };
            closeItem.Clicked += close;
            textPage.ToolbarItems.Add(closeItem);
            textPage.BackButtonPressed += close;
            // The push is not awaited, since a constructor cannot await. The page may appear after
            // the constructor returns, but the Completion task is already in place.
            page.Navigation.PushModalAsync(new NavigationPage(textPage) { BarTextColor = Colors.White, BarBackgroundColor = Colors.Black });
        }

        internal sealed partial class DialogState
        {
            internal Page Parent;
            internal LargeStringDialog Dialog;
            internal string Message;
            internal string Title;
            internal bool PopPageAfterClose;
        }
    }

    private partial class EditorDialog
    {
        /// <summary>
        /// The task of an EditorDialog; it ends with the dialog's string result.
        /// </summary>
        internal TaskCompletionSource<string> Completion;

        internal sealed partial class DialogState
        {
            internal Page DialogPage;
            internal EventHandler AppearingHandler;
            internal Editor Input;
            internal DialogState State;
            internal Page Parent;
            internal EditorDialog Dialog;
        }
    }

    internal static System.Collections.Concurrent.ConcurrentBag<string> OnesaveFiles = new();

    /// <summary>Deletes the file of the app's folder.</summary>
    static void DeleteFile(string file)
    {
        // The name is taken relative to the app's default folder. A missing file is skipped, but a
        // File.Delete that throws is not caught here.
        string path = Path.Combine(ZalvoVex.PlatformMaui.Api.DefaultDirectory, file);
        if (File.Exists(path))
            File.Delete(path);
    }

    /// <summary>Hands the file of the app's folder to the file saver, then deletes it.</summary>
    static async void DownloadThenDelete(string file)
    {
        // Being async void, this cannot be awaited by callers. The using closes the stream before
        // the delete below, and the file is removed whatever SaveAsync returns, even when the user
        // cancels the save.
        using (var stream = File.OpenRead(Path.Combine(ZalvoVex.PlatformMaui.Api.DefaultDirectory, file)))
            await CommunityToolkit.Maui.Storage.FileSaver.Default.SaveAsync(file, stream);
        DeleteFile(file);
    }
}
