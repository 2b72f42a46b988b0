/*
 * Builds and shows a modal popup that asks for one decimal value, and reports the outcome through
 * the Completion task. The popup holds a title label, a decimal entry preset to the default, and
 * OK and Cancel buttons. OK or pressing Enter closes the popup and completes with the entered
 * value. Cancel or the back button closes it and completes with null. On first appearance the
 * entry is focused and its text selected.
 */
using MercatorApi;

namespace CalvoRia;

public static partial class Dialogs
{
    private partial class DecimalEntryDialog
    {
        internal DecimalEntryDialog(
                    Page pPage,
                    string pTitle,
                    int pDecimals,
                    decimal pDefault
                    )
        {
            // Created first because every handler below completes this source, and the caller
            // awaits it once the constructor returns.
            Completion = new();

            string lDecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            BackButtonPage lPopup = new();

            Label lLabel = new()
            {
                Text = pTitle,
                Margin = new Thickness(0, 0, 0, 15),
            };

            Controls.DecimalEntry lDecimalEntry = new()
            {
                Decimals = pDecimals,
                Value = pDefault,
                Text = pDefault.ToString().Replace(".", lDecimalSeparator),
                BackgroundColor = Colors.White,
                TextColor = Colors.Black,
            };

            Controls.Button lButtonOk = new()
            {
                Text = "OK",
                WidthRequest = 120,
                TextColor = Colors.White,
                BackgroundColor = BaseCustomPage.ThemeColor,
                HorizontalOptions = LayoutOptions.End,
            };

            // Both the OK click and the entry's Completed event call HandleOK, so without this
            // flag a second call would pop another modal and call SetResult again, which throws on
            // an already completed source.
            bool lOkHandled = false;

            lButtonOk.Clicked += HandleOK;

            async void HandleOnCancel(object? s, EventArgs e)
            {
                // The popup is removed before the result is set, so code awaiting Completion
                // resumes only after the modal is gone.
                await pPage.Navigation.PopModalAsync();
                Completion.SetResult(null);
            }

            async void HandleOK(object? s, EventArgs e)
            {
                if (lOkHandled)
                    return;
                lOkHandled = true;
                await pPage.Navigation.PopModalAsync();
                Completion.SetResult(lDecimalEntry.Value);
            }

            // Enter in the entry confirms the same way as the OK button.
            lDecimalEntry.Completed += HandleOK;

            Controls.Button lButtonCancel = new()
            {
                Text = Api.Iif_langue(Api.ApiLangue, IifLangueEnum.Cancel),
                WidthRequest = 120,
                TextColor = Colors.White,
                BackgroundColor = BaseCustomPage.ThemeColor,
                HorizontalOptions = LayoutOptions.Start,
            };

            EventHandler lCancelEventHandler = new(HandleOnCancel);
            lButtonCancel.Clicked += lCancelEventHandler;

            // The back button is treated as Cancel, so the task still completes with null.
            lPopup.BackButtonPressed += lCancelEventHandler;

            Grid lGrid = new()
            {
                ColumnDefinitions =
                            [
                                new ColumnDefinition { Width = GridLength.Star },
                                new ColumnDefinition { Width = GridLength.Star },
                            ],
                ColumnSpacing = 6,
                Margin = new(0, 15, 0, 0),
            };
            lGrid.Add(lButtonOk, 0);
            lGrid.Add(lButtonCancel, 1);

            VerticalStackLayout lLayout = new()
            {
                Spacing = 6,
                Padding = new(25, 40, 25, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                Children = {
                                lLabel,
                                lDecimalEntry,
                                lGrid
                            }
            };

            lPopup.Content = lLayout;

            // Declared before assignment so the lambda can unsubscribe itself, which makes the
            // focus logic run only on the first appearance.
            EventHandler? lOnAppearing = null;
            lOnAppearing = (s, e) =>
            {
                lPopup.Appearing -= lOnAppearing;

                // Délai pour laisser l'UI afficher la page
                lDecimalEntry.Focus();
                // Focus is set again after 100 ms, and all text is selected so that typing
                // replaces the default value.
                ZalvoVex.PlatformMaui.Api.TimerOneShot(lPopup.Dispatcher, TimeSpan.FromMilliseconds(100), () =>
                {
                    lDecimalEntry.Focus();

                    if (lDecimalEntry.Text.Length > 0)
                    {
                        lDecimalEntry.CursorPosition = 0;
                        lDecimalEntry.SelectionLength = lDecimalEntry.Text.Length;
                    }
                });
            };

            lPopup.Appearing += lOnAppearing;

            // Not awaited: the constructor returns at once, and callers get the value from
            // Completion.
            pPage.Navigation.PushModalAsync(lPopup);
        }
    }
}
