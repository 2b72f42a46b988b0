/*
 * Builds a modal signature-capture page and reports the drawn image through Completion, which the
 * caller awaits. A grid stacks an optional caption, a drawing area and a clear button. The grid
 * sits in a navigation page with Cancel and OK toolbar items. OK completes with the rendered image
 * bytes. Cancel, a failed render or the page disappearing otherwise completes with null. Every
 * path uses TrySetResult, so only the first result counts.
 */
using MercatorApi;
using CommunityToolkit.Maui.Core.Views;
using CommunityToolkit.Maui.Views;

#pragma warning disable CA2229 // Implémenter les constructeurs de sérialisation

namespace CalvoRia;

public static partial class Dialogs {
    private partial class SignPadDialog {
        internal SignPadDialog(Page page, Button button, string? label) {
            // Created before any handler is wired, because the Disappearing, Cancel and OK
            // handlers all complete it.
            Completion = new TaskCompletionSource<byte[]>();
            DrawingView drawingView = new() {
                LineWidth = 3,
                LineColor = Colors.DarkBlue,
                BackgroundColor = Colors.White,
                IsMultiLineModeEnabled = true,
                ShouldClearOnFinish = false,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            // The caption is hidden when the label is null or blank, and its text falls back to
            // empty for null.
            Label labelView = new() {
                TextColor = BaseCustomPage.ThemeColor,
                Margin = new Thickness(10),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                IsVisible = !string.IsNullOrWhiteSpace(label),
                Text = label ?? ""
            };
            Controls.Button clearButton = new() {
                TextColor = Colors.White,
                BackgroundColor = BaseCustomPage.ThemeColor,
                Text = Api.Iif_langue(Api.ApiLangue, "Löschen", "Clear", "Uitwissen", "Effacer")
            };
            clearButton.Clicked += (s, e) => {
                drawingView.Clear();// Só efface le dessin , n'efface pas le bouton.
            };
            // Row 0 (Auto) holds the caption, row 1 (Star) gives the drawing area all remaining
            // height, and row 2 (Auto) holds the clear button.
            Grid grid = new() {
                RowSpacing = 6,
                RowDefinitions = new RowDefinitionCollection {
                    new () {
                         Height = GridLength.Auto
                    },
                    new () {
                         Height = GridLength.Star
                    },
                    new () {
                        Height = GridLength.Auto
                    }
                }
            };
            grid.Add(labelView, 0, 0);
            grid.Add(drawingView, 0, 1);
            grid.Add(clearButton, 0, 2);
            ContentPage contentPage = new ContentPage {
                Title = "Touch Pad",
                Content = grid
            };
            if (button is not null) {
                // Disappearing fires on every pop, including back navigation, so the calling
                // button is re-enabled whichever way the page closes.
                contentPage.Disappearing += (o, ee) => button.IsEnabled = true;// Réactiver le bouton.
            }
            // Keeps an awaiting caller from hanging when the page closes without OK or Cancel.
            // After OK the bytes are already set, so this null is ignored.
            contentPage.Disappearing += (o, ee) => Completion.TrySetResult(null!);
            contentPage.SetUseSafeArea();
            ToolbarItem toolbarItemQuit = new() {
                Text = Api.Iif_langue(Api.ApiLangue, IifLangueEnum.Cancel)
            };
            toolbarItemQuit.Clicked += async (s, e) => {
                // Popping first raises Disappearing, which already sets null, so the next line
                // normally has no effect.
                await page.Navigation.PopModalAsync(); // Fermer la feuille modale (Retirer du Stack)
                Completion.TrySetResult(null!);
            };
            contentPage.ToolbarItems.Add(toolbarItemQuit);
            ToolbarItem toolbarItemOK = new() {
                Text = "OK"
            };
            // Stops a second OK tap from rendering again and popping the modal twice while the
            // first export is still running.
            bool okClicked = false;
            toolbarItemOK.Clicked += async (s, e) => {
                if (okClicked) return;
                okClicked = true;
                using Stream stream = await DrawingView.GetImageStream(ImageLineOptions.FullCanvas(drawingView.Lines, new Size(drawingView.Width, drawingView.Height), Colors.White.AsPaint(), new Size(drawingView.Width, drawingView.Height)));
                // The image covers all lines at the view's current size on a white background. A
                // null stream completes with null.
                if (stream is null) {
                    Completion.TrySetResult(null!);
                    await page.Navigation.PopModalAsync();
                } else {
                    using MemoryStream memoryStream = new();
                    // Copies into memory to get a byte array. Both streams are disposed when the
                    // handler ends.
                    stream.CopyTo(memoryStream);
                    // The result is set before popping, so the later Disappearing null loses.
                    Completion.TrySetResult(memoryStream.ToArray());
                    await page.Navigation.PopModalAsync();
                }
            };
            contentPage.ToolbarItems.Add(toolbarItemOK);
            // The push is not awaited. The constructor returns at once, and callers wait on
            // Completion instead.
            _ = page.Navigation.PushModalAsync(new NavigationPage(contentPage) { // Push feuille modale sur le Stack
                BarTextColor = Colors.White,
                BarBackgroundColor = Colors.Black
            });
        }
    }

    private partial class FileDialog {
        /// <summary>
        /// Unlike the signature pad's byte-array source, this one yields a bool.
        /// </summary>
        internal TaskCompletionSource<bool> Completion;
    }
}
