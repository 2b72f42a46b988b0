/*
 * Shows a modal page with a message, a multi-line editor prefilled with text, and OK and Cancel
 * buttons, and reports the outcome through a task. The constructor builds the whole page, starts
 * pushing it modally on the given page's navigation without awaiting, and returns at once. Callers
 * await Completion, which yields the edited text on OK or null on Cancel or the back button. A
 * shared closing flag lets only the first close action pop the page and set the result. On first
 * appearance the editor gets focus and its text is selected.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using MercatorApi;
using CalvoRia.Controls;

namespace CalvoRia
{
    public static partial class Dialogs
    {
        private class LargePromptDialog
        {
            /// <summary>
            /// Set only after PopModalAsync finishes, so code awaiting it resumes with the dialog
            /// already removed.
            /// </summary>
            internal TaskCompletionSource<string> Completion;

            internal LargePromptDialog(Page page, string message, string text)
            {
                Completion = new TaskCompletionSource<string>();
                var dialogPage = new BackButtonPage();
                var messageLabel = new Label
                {
                    Text = message,
                    Margin = new Thickness(0, 0, 0, 15)
                };
                var editor = new Editor
                {
                    Text = text,
                    BackgroundColor = Colors.White,
                    TextColor = Colors.Black
                };
                var okButton = new Controls.Button
                {
                    Text = "OK",
                    WidthRequest = 120,
                    TextColor = Colors.White,
                    BackgroundColor = BaseCustomPage.ThemeColor,
                    HorizontalOptions = LayoutOptions.End
                };
                // Captured by both close handlers: a second tap, or the back button pressed while
                // the first close is still awaiting PopModalAsync, returns early, so the page is
                // popped once and SetResult is not called a second time, which would throw.
                var closing = false;
                okButton.Clicked += async (s, e) =>
                {
                    if (closing) return;
                    closing = true;
                    await page.Navigation.PopModalAsync();
                    Completion.SetResult(editor.Text);
                };
                var cancelButton = new Controls.Button
                {
                    Text = Api.Iif_langue(Api.ApiLangue, IifLangueEnum.Cancel),
                    WidthRequest = 120,
                    TextColor = Colors.White,
                    BackgroundColor = BaseCustomPage.ThemeColor,
                    HorizontalOptions = LayoutOptions.Start
                };
                // One handler shared by the Cancel button and the page's back button, so both
                // close paths yield null.
                EventHandler cancel = async (s, e) =>
                {
                    if (closing) return;
                    closing = true;
                    await page.Navigation.PopModalAsync();
                    Completion.SetResult(null);
                };
                cancelButton.Clicked += cancel;
                dialogPage.BackButtonPressed += cancel;
                var buttonGrid = new Grid
                {
                    ColumnSpacing = 6,
                    Margin = new Thickness(0, 15, 0, 0),
                    ColumnDefinitions =
                    [
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    ]
                };
                buttonGrid.Add(okButton, 0, 0);
                buttonGrid.Add(cancelButton, 1, 0);
                var mainGrid = new Grid
                {
                    RowSpacing = 6,
                    Padding = new Thickness(0, 40, 0, 0),
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(20, 20, 20, 20),
                    RowDefinitions =
                    [
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = GridLength.Auto }
                    ]
                };
                mainGrid.Add(messageLabel, 0, 0);
                mainGrid.Add(editor, 0, 1);
                mainGrid.Add(buttonGrid, 0, 2);
                dialogPage.Content = mainGrid;
                // Assigned null first so the lambda below can refer to its own delegate and
                // unsubscribe itself.
                EventHandler appearing = null;
                appearing = (s, e) =>
                {
                    // Unsubscribing means focus and selection run on the first appearance only,
                    // not each time the page reappears.
                    dialogPage.Appearing -= appearing;
                    // Runs after a 100 ms one-shot timer on the page's dispatcher rather than
                    // directly inside the Appearing handler.
                    ZalvoVex.PlatformMaui.Api.TimerOneShot(dialogPage.Dispatcher, TimeSpan.FromMilliseconds(100), () =>
                    {
                        editor.Focus();
                        // Selects the whole prefilled text so typing replaces it; with empty text
                        // only focus is given.
                        if (editor.Text.Length > 0)
                        {
                            editor.CursorPosition = 0;
                            editor.SelectionLength = editor.Text.Length;
                        }
                    });
                };
                dialogPage.Appearing += appearing;
                // The push task is discarded, so the constructor returns before the page is shown;
                // the result comes only through Completion.
                _ = page.Navigation.PushModalAsync(dialogPage);
            }
        }
    }
}
