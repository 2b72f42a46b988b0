/*
 * Shows a modal page that edits two strings and hands the outcome back through a
 * TaskCompletionSource, so callers await Completion.Task rather than the constructor. The
 * constructor builds the page and wires its handlers, then pushes the page modally on the given
 * page. OK pops the modal and completes with both entry texts. Cancel and the hardware back button
 * pop it and complete with null. Pressing Return in either entry moves focus to the other one.
 */
using MercatorApi;
using Microsoft.Maui.Controls;
using Button = CalvoRia.Controls.Button;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Devices;
using System;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Dispatching;
using CalvoRia.Controls;
using Entry = Microsoft.Maui.Controls.Entry;

namespace CalvoRia
{
    public static partial class Dialogs
    {
        private class TwoStringsDialog
        {
            /// <summary>
            /// Completed only from the button handlers, each after PopModalAsync finishes, so an
            /// awaiting caller resumes once the dialog is already gone; a null result means
            /// cancelled, otherwise index 0 and 1 hold the first and second entry texts.
            /// </summary>
            internal TaskCompletionSource<string[]> Completion = new TaskCompletionSource<string[]>();

            internal TwoStringsDialog(Page page, String title, String value1, String value2, Boolean selectText)
            {
                Page parent = page;

                BackButtonPage dialogPage = new BackButtonPage();

                Label titleLabel = new Label { Text = title };
                titleLabel.Margin = new Thickness(0, 0, 0, 15);

                Entry firstEntry = new Entry { Text = value1, BackgroundColor = Colors.White, TextColor = Colors.Black };

                Entry secondEntry = new Entry { Text = value2, BackgroundColor = Colors.White, TextColor = Colors.Black };

                // Despite the flag's name, it selects no text; it only switches both entries to a
                // capitalizing keyboard and forces their text to upper case.
                if (selectText)
                {
                    firstEntry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter | KeyboardFlags.Suggestions);
                    // The comparison skips the assignment when the text is already upper case, so
                    // Text is not rewritten and TextChanged is not raised for no change.
                    firstEntry.Unfocused += (s, e) => { if (firstEntry.Text != null && firstEntry.Text != firstEntry.Text.ToUpper()) firstEntry.Text = firstEntry.Text.ToUpper(); };

                    secondEntry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter | KeyboardFlags.Suggestions);
                    secondEntry.Unfocused += (s, e) => { if (secondEntry.Text != null && secondEntry.Text != secondEntry.Text.ToUpper()) secondEntry.Text = secondEntry.Text.ToUpper(); };
                }


                Button okButton = new Button { Text = "OK", WidthRequest = 120, TextColor = Colors.White, BackgroundColor = BaseCustomPage.ThemeColor, HorizontalOptions = LayoutOptions.End };
                okButton.Clicked += async (s, e) =>
               {
                   await parent.Navigation.PopModalAsync();

                   Completion.SetResult(new string[] { firstEntry.Text, secondEntry.Text });
               };

                // Return in one entry moves focus to the other and selects all of its text, so
                // typing replaces it; for "ABC", CursorPosition becomes 0 and SelectionLength
                // becomes 3. Return never submits, so only the OK button does.
                firstEntry.Completed += (s, e) =>
               {
                   secondEntry.Focus();

                   if (!string.IsNullOrEmpty(secondEntry.Text))
                   {
                       secondEntry.CursorPosition = 0;
                       secondEntry.SelectionLength = secondEntry.Text.Length;
                   }
               };

                secondEntry.Completed += (s, e) =>
               {
                   firstEntry.Focus();

                   if (!string.IsNullOrEmpty(firstEntry.Text))
                   {
                       firstEntry.CursorPosition = 0;
                       firstEntry.SelectionLength = firstEntry.Text.Length;
                   }
               };

                Button cancelButton = new CalvoRia.Controls.Button { Text = Api.Iif_langue(Api.ApiLangue, IifLangueEnum.Cancel), WidthRequest = 120, TextColor = Colors.White, BackgroundColor = BaseCustomPage.ThemeColor, HorizontalOptions = LayoutOptions.Start };
                // A single handler serves both the Cancel button and the hardware back button, so
                // either way of leaving gives the same null result.
                EventHandler onCancel = async (s, e) => { await parent.Navigation.PopModalAsync(); Completion.SetResult(null); };
                cancelButton.Clicked += onCancel;
                dialogPage.BackButtonPressed += onCancel;

                // Two star columns split the width equally; OK sits at the end of column 0 and
                // Cancel at the start of column 1, so the pair meets in the middle with 6 units
                // between them.
                Grid buttonGrid = new Grid
                {
                    ColumnSpacing = 6,
                    Margin = new Thickness(0, 15, 0, 0),
                    ColumnDefinitions = new ColumnDefinitionCollection
                {
                  new ColumnDefinition() { Width = GridLength.Star },
                  new ColumnDefinition() { Width = GridLength.Star}
                }
                };

                buttonGrid.Add(okButton, 0, 0);
                buttonGrid.Add(cancelButton, 1, 0);

                VerticalStackLayout layout = new VerticalStackLayout
                {
                    Spacing = 6,
                    Padding = new Thickness(25, 40, 25, 0),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Center,
                    Children =
                  {
                        titleLabel,
                        firstEntry,
                        secondEntry,
                        buttonGrid
                  }
                };

                dialogPage.Content = layout;

                dialogPage.Appearing += onAppearing;

                // The push is not awaited, so the constructor returns before the page is shown.
                parent.Navigation.PushModalAsync(dialogPage);
            }

            private async void onAppearing(object s, EventArgs e)
            {
                await Task.Delay(1);

                await Task.Delay(1);
            }
        }
    }
}
