/*
 * Shows a modal page that asks for a latitude and a longitude as decimals and reports the result
 * through Completion. The constructor builds the page with both entries prefilled, pushes it
 * modally and wires the handlers. OK, or pressing return in the longitude entry, pops the page and
 * resolves Completion with both entry values, while Cancel or the back button pops it and resolves
 * with null. Pressing return in the latitude entry moves focus to longitude, and on first
 * appearance the latitude entry is focused with its text selected.
 */
using System;
using System.Threading.Tasks;
using MercatorApi;
using CalvoRia.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CalvoRia
{
    public static partial class Dialogs
    {
        private partial class TwoDecimalsDialog
        {
            internal TwoDecimalsDialog(Page page, string title, int dLat, int dLng, decimal lat, decimal lng)
            {
                Completion = new TaskCompletionSource<decimal[]>();

                // Any "." in the prefilled text is replaced by this separator so the shown value
                // uses the current culture's decimal mark.
                var separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                var iifDialog = new BackButtonPage();

                var iifLabel = new Label
                {
                    Text = title,
                    Margin = new Thickness(0, 0, 0, 15)
                };

                // Value and Text are both set: Value is what the OK paths return, while Text is
                // what is shown and what the focus helpers select.
                var iifsaisieLatitude = new DecimalEntry
                {
                    Decimals = dLat,
                    Value = lat,
                    Text = lat.ToString().Replace(".", separator),
                    BackgroundColor = Colors.White,
                    TextColor = Colors.Black
                };

                var iifsaisieLongitude = new DecimalEntry
                {
                    Decimals = dLng,
                    Value = lng,
                    Text = lng.ToString().Replace(".", separator),
                    BackgroundColor = Colors.White,
                    TextColor = Colors.Black
                };

                var btnok = new Controls.Button
                {
                    Text = "OK",
                    WidthRequest = 120,
                    TextColor = Colors.White,
                    BackgroundColor = BaseCustomPage.ThemeColor,
                    HorizontalOptions = LayoutOptions.End
                };
                // Shared by both OK paths, so a second trigger returns early instead of popping
                // the page again or setting the result twice.
                bool closed = false;
                btnok.Clicked += onClicked;

                // Return in latitude moves to longitude; return in longitude submits exactly like
                // OK.
                iifsaisieLatitude.Completed += fcsLongitude;
                iifsaisieLongitude.Completed += onClicked1;

                var btnCancel = new Controls.Button
                {
                    Text = Api.Iif_langue(Api.ApiLangue, IifLangueEnum.Cancel),
                    WidthRequest = 120,
                    TextColor = Colors.White,
                    BackgroundColor = BaseCustomPage.ThemeColor,
                    HorizontalOptions = LayoutOptions.Start
                };

                // A single delegate serves both the Cancel button and the back button, so both
                // give the same null result.
                EventHandler CancelFct = cancel;
                btnCancel.Clicked += CancelFct;
                iifDialog.BackButtonPressed += CancelFct;

                var btngrid = new Grid
                {
                    ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = GridLength.Star },
                        },
                    ColumnSpacing = 6,
                    Margin = new Thickness(0, 15, 0, 0)
                };

                btngrid.Add(btnok, 0, 0);                
                btngrid.Add(btnCancel, 1, 0);

                var stackLayout = new VerticalStackLayout
                {
                    Spacing = 6,
                    Padding = new Thickness(25, 40, 25, 0),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Center,
                    Children =
                    {
                        iifLabel,
                        iifsaisieLatitude,
                        iifsaisieLongitude,
                        btngrid
                    }
                };

                iifDialog.Content = stackLayout;
                ///wait for the dialog to appear, in order to focus the entry.
                EventHandler appearing = null;
                // The handler is kept in a variable so onAppearing can unsubscribe itself, which
                // makes the focus setup run only on the first appearance.
                appearing = new EventHandler(onAppearing);
                iifDialog.Appearing += appearing;
                // Not awaited: the constructor returns while the page is showing, and callers get
                // the outcome by awaiting Completion.
                page.Navigation.PushModalAsync(iifDialog);

                async void cancel(object s, EventArgs e)
                {
                    await page.Navigation.PopModalAsync();
                    // A null result, rather than an array, is how the caller tells a cancel from a
                    // confirmed entry.
                    Completion.SetResult(null);
                }

                async void onClicked(object s, EventArgs e)
                {
                    if (closed) return;
                    // Set before the await, so an event arriving while the pop is in progress
                    // already sees the dialog as closed.
                    closed = true;
                    await page.Navigation.PopModalAsync();

                    // The array always has two items, latitude first and longitude second.
                    Completion.SetResult(new decimal[] 
                    { 
                        iifsaisieLatitude.Value, 
                        iifsaisieLongitude.Value
                    });
                }

                void fcsLongitude(object s, EventArgs args)
                {
                    iifsaisieLongitude.Focus();

                    // Selecting the whole text means typing replaces the old value; an empty entry
                    // has nothing to select and is only focused.
                    if (iifsaisieLongitude.Text.Length > 0)
                    {
                        iifsaisieLongitude.CursorPosition = 0;
                        iifsaisieLongitude.SelectionLength = iifsaisieLongitude.Text.Length;
                    }
                }

                async void onClicked1(object s, EventArgs e)
                {
                    if (closed) return;
                    closed = true;
                    await page.Navigation.PopModalAsync();

                    Completion.SetResult(new decimal[] 
                    { 
                        iifsaisieLatitude.Value, 
                        iifsaisieLongitude.Value
                    });
                }

                void onAppearing(object s, EventArgs e)
                {
                    iifDialog.Appearing -= appearing;

                    iifsaisieLatitude.Focus();

                    // Focus is set at once and again 100 ms later through a one-shot timer on the
                    // page's dispatcher, and the delayed call also selects the full latitude text.
                    ZalvoVex.PlatformMaui.Api.TimerOneShot(iifDialog.Dispatcher, TimeSpan.FromMilliseconds(100), fcsLatitude);

                    void fcsLatitude()
                    {
                        iifsaisieLatitude.Focus();

                        if (iifsaisieLatitude.Text.Length > 0)
                        {
                            iifsaisieLatitude.CursorPosition = 0;
                            iifsaisieLatitude.SelectionLength = iifsaisieLatitude.Text.Length;
                        }
                    }
                }
            }
        }
    }
}
