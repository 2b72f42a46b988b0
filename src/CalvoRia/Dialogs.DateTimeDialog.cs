/*
 * Builds modal dialogs and reports what the user chose through a TaskCompletionSource. DialogState
 * focuses a text editor shortly after its page first appears, with any existing text selected, and
 * completes the dialog with that text when OK is clicked. DateTimeDialog builds a page with a date
 * picker and an optional time picker, pushes it modally, and completes with the chosen value, or
 * with null on Cancel or the back button. In both dialogs, the modal page is popped before the
 * result is set.
 */
using CalvoRia.Controls;
using DatePicker = Microsoft.Maui.Controls.DatePicker;
using ZalvoVex.PlatformMaui;
using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CalvoRia
{
    public static partial class Dialogs
    {
        private partial class EditorDialog
        {
            internal sealed partial class DialogState
            {
                /// <summary>
                /// Removes the handler held in AppearingHandler from the page's Appearing event,
                /// then asks Api.TimerOneShot to run FocusEditor after a 100 ms delay on the page's
                /// dispatcher.
                /// </summary>
                internal void OnPageAppearing(object s, EventArgs e)
                {
                    DialogPage.Appearing -= AppearingHandler;
                    Api.TimerOneShot(DialogPage.Dispatcher, TimeSpan.FromMilliseconds(100), FocusEditor);
                }

                /// <summary>
                /// Focuses the editor and selects its whole text so typing replaces it. For
                /// example, "abc" gives CursorPosition 0 and SelectionLength 3. Empty text leaves
                /// the cursor and selection as they are.
                /// </summary>
                internal void FocusEditor()
                {
                    Input.Focus();
                    if (Input.Text.Length > 0)
                    {
                        Input.CursorPosition = 0;
                        Input.SelectionLength = Input.Text.Length;
                    }
                }

                /// <summary>
                /// Pops the modal page before completing with the editor text, so code awaiting the
                /// result resumes only after the dialog is gone.
                /// </summary>
                internal async void OnOkClicked(object s, EventArgs e)
                {
                    await State.Parent.Navigation.PopModalAsync();
                    State.Dialog.Completion.SetResult(Input.Text);
                }
            }
        }

        /// <summary>
        /// Modal date, or date and time, picker whose outcome is read from Completion.
        /// </summary>
        private class DateTimeDialog
        {
            /// <summary>
            /// Created in the constructor. It receives the picked value, or null when the user
            /// cancels or presses back.
            /// </summary>
            internal TaskCompletionSource<DateTime?> Completion;

            internal DateTimeDialog(Page page, string title, DateTime value, bool withTime)
            {
                Completion = new TaskCompletionSource<DateTime?>();

                // A value of 1900-01-01 or DateTime.MinValue is replaced by the current local
                // time, so the pickers open on today.
                if (value == new DateTime(1900, 1, 1) || value == new DateTime(1, 1, 1))
                    value = DateTime.Now;
                // Drops the seconds when a time is shown, so 14:35:47 becomes 14:35:00.
                if (withTime)
                    value = value.AddSeconds(-value.Second);

                BackButtonPage dialogPage = new BackButtonPage();

                Label titleLabel = new Label
                {
                    Text = title,
                    Margin = new Thickness(0, 0, 0, 15)
                };

                DatePicker datePicker = new DatePicker
                {
                    Date = value.Date,
                    BackgroundColor = Colors.White,
                    TextColor = Colors.Black
                };

                TimePicker timePicker = null;
                if (withTime)
                {
                    timePicker = new TimePicker
                    {
                        Time = value.TimeOfDay,
                        BackgroundColor = Colors.White,
                        TextColor = Colors.Black
                    };
                }

                CalvoRia.Controls.Button okButton = new CalvoRia.Controls.Button
                {
                    Text = "OK",
                    WidthRequest = 120,
                    TextColor = Colors.White,
                    BackgroundColor = BaseCustomPage.ThemeColor,
                    HorizontalOptions = LayoutOptions.End
                };
                // With a time picker, the result is the picker's date plus its time of day.
                // Otherwise it is the date alone at midnight.
                okButton.Clicked += async (s, e) =>
                {
                    await page.Navigation.PopModalAsync();
                    Completion.SetResult(withTime ? datePicker.Date?.Add(timePicker.Time.Value) : datePicker.Date);
                };

                CalvoRia.Controls.Button cancelButton = new CalvoRia.Controls.Button
                {
                    Text = MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, MercatorApi.IifLangueEnum.Cancel),
                    WidthRequest = 120,
                    TextColor = Colors.White,
                    BackgroundColor = BaseCustomPage.ThemeColor,
                    HorizontalOptions = LayoutOptions.Start
                };
                // Both the Cancel button and the page's back button use this handler, so each one
                // pops the page and completes with null.
                EventHandler cancel = async (s, e) =>
                {
                    await page.Navigation.PopModalAsync();
                    Completion.SetResult(null);
                };
                cancelButton.Clicked += cancel;
                dialogPage.BackButtonPressed += cancel;

                Grid dateTimeGrid = null;
                if (withTime)
                {
                    dateTimeGrid = new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition { Width = GridLength.Star },
                            new ColumnDefinition { Width = GridLength.Star }
                        },
                        ColumnSpacing = 6
                    };
                    // Date goes in the left column and time in the right, each taking half the
                    // width.
                    dateTimeGrid.Add(datePicker, 0, 0);
                    dateTimeGrid.Add(timePicker, 1, 0);
                }

                Grid buttonGrid = new Grid
                {
                    ColumnSpacing = 6,
                    Margin = new Thickness(0, 15, 0, 0),
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                // OK sits at the end of the left column and Cancel at the start of the right
                // column, so the two buttons meet at the middle with 6 units of spacing between
                // them.
                buttonGrid.Add(okButton, 0, 0);
                buttonGrid.Add(cancelButton, 1, 0);

                VerticalStackLayout layout = new VerticalStackLayout
                {
                    Spacing = 6,
                    Padding = new Thickness(25, 40, 25, 0),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Center
                };
                layout.Children.Add(titleLabel);
                if (!withTime)
                    layout.Children.Add(datePicker);
                else
                    layout.Children.Add(dateTimeGrid);
                layout.Children.Add(buttonGrid);

                dialogPage.Content = layout;
                // This call is not awaited, so the constructor returns right away. The outcome
                // arrives later through Completion.
                page.Navigation.PushModalAsync(dialogPage);
            }
        }

        private partial class DecimalDialog
        {
            /// <summary>
            /// Receives the decimal result of DecimalDialog, with a nullable type so that a null
            /// value is possible.
            /// </summary>
            internal TaskCompletionSource<decimal?> Completion;
        }
    }
}
