/*
 * Shows a modal page that asks for one line of text and hands the answer back through a
 * TaskCompletionSource. The StringDialog constructor builds the page, wires its handlers to a
 * DialogView and a DialogState, and pushes the page modally. The caller then awaits Completion. OK
 * or the Entry's Completed event pops the modal and supplies the entered text, while the Cancel
 * button or the hardware back button supplies null. When the page first appears, the entry is
 * focused after 100 ms and its text is selected.
 */
using MercatorApi;
using ZalvoVex.PlatformMaui;
using System;
using System.Threading.Tasks;

namespace CalvoRia
{
    public static partial class Dialogs
    {
        private partial class LargeStringDialog
        {
            internal sealed partial class DialogState
            {
                /// <summary>
                /// Pops the modal first so the share sheet opens over the underlying page. It then
                /// completes the dialog's task, shares Message with Title as the share title, and
                /// finally pops the parent page if PopPageAfterClose is set.
                /// </summary>
                internal async void ShareAndClose()
                {
                    await this.Parent.Navigation.PopModalAsync();
                    this.Dialog.Completion.SetResult();
                    await Microsoft.Maui.ApplicationModel.DataTransfer.Share.Default.RequestAsync(new Microsoft.Maui.ApplicationModel.DataTransfer.ShareTextRequest(this.Message, this.Title));
                    if (this.PopPageAfterClose)
                    {
                        await this.Parent.Navigation.PopAsync();
                    }
                }
            }
        }

        class StringDialog
        {
            /// <summary>
            /// Receives the entered text on OK or Enter, or null on Cancel or back.
            /// </summary>
            internal TaskCompletionSource<string> Completion = new();
            internal StringDialog(Page page, string message, string text, bool upperCase)
            {
                Dialogs.StringDialog.DialogState state = new Dialogs.StringDialog.DialogState();
                state.Parent = page;
                state.Dialog = this;
                Dialogs.StringDialog.DialogView view = new Dialogs.StringDialog.DialogView();
                view.State = state;
                view.DialogPage = new BackButtonPage();
                Label label = new Label() { Text = message, Margin = new Thickness(0, 0, 0, 15) };
                view.Input = new Entry() { Text = text, BackgroundColor = Colors.White, TextColor = Colors.Black };
                if (upperCase)
                {
                    view.Input.Keyboard = Microsoft.Maui.Keyboard.Create(Microsoft.Maui.KeyboardFlags.CapitalizeCharacter | Microsoft.Maui.KeyboardFlags.Suggestions);
                    // Uppercasing happens on focus loss and is added only in this mode, so the
                    // text is normalized even if the keyboard flags are ignored.
                    view.Input.Unfocused += view.OnInputUnfocused;
                }
                // Despite the variable name, this is the OK button. It goes in the left column,
                // aligned End, so it sits next to the Cancel button in the middle.
                Button cancel = new CalvoRia.Controls.Button { Text = "OK",
                    WidthRequest = 120,
                    TextColor = Colors.White,
                    BackgroundColor = BaseCustomPage.ThemeColor,
                    HorizontalOptions = LayoutOptions.End };
                cancel.Clicked += view.OnOkClicked;
                view.Input.Completed += view.OnInputCompleted;
                Button ok = new CalvoRia.Controls.Button { Text = MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, MercatorApi.IifLangueEnum.Cancel),
                    WidthRequest = 120,
                    TextColor = Colors.White,
                    BackgroundColor = BaseCustomPage.ThemeColor,
                    HorizontalOptions = LayoutOptions.Start };
                // One delegate instance is shared by the Cancel button and the hardware back
                // button, so both paths cancel the same way.
                EventHandler cancelHandler = new EventHandler(view.State.OnCancel);
                ok.Clicked += cancelHandler;
                view.DialogPage.BackButtonPressed += cancelHandler;
                Grid buttons = new Grid
                {
                    ColumnSpacing = 6,
                    Margin = new(0, 15, 0, 0),
                    ColumnDefinitions = new ColumnDefinitionCollection { 
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star },
                    }
                };
                buttons.Add(cancel, 0, 0);
                buttons.Add(ok, 1, 0);
                VerticalStackLayout main = new VerticalStackLayout
                {
                    Spacing = 6,
                    Padding = new(25, 40, 25, 0),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Center,
                    Children = {
                        label,
                        view.Input,
                        buttons
                    }
                };
                view.DialogPage.Content = main;
                view.AppearingHandler = null;
                // The handler is kept in a field because OnAppearing must remove this exact
                // delegate instance.
                view.AppearingHandler = new EventHandler(view.OnAppearing);


                view.DialogPage.Appearing += view.AppearingHandler;
                // Not awaited, so the constructor returns at once and the caller waits on
                // Completion instead.
                state.Parent.Navigation.PushModalAsync(view.DialogPage);

            }
            internal sealed class DialogState
            {
                public Page Parent;
                public Dialogs.StringDialog Dialog;

                internal async void OnCancel(object? s, EventArgs e)
                {
                    await this.Parent.Navigation.PopModalAsync();
                    this.Dialog.Completion.SetResult(null);
                }
            }
            internal sealed class DialogView
            {
                public Entry Input;
                public BackButtonPage DialogPage;
                public EventHandler AppearingHandler;
                /// <summary>
                /// Set by the first of OK or Completed, so pressing Enter and then tapping OK
                /// cannot pop twice or set the result twice.
                /// </summary>
                private bool Closing;
                public Dialogs.StringDialog.DialogState State;

                internal void OnInputUnfocused(object? s, FocusEventArgs e)
                {
                    // Assigns only when the text actually changes, which avoids a redundant Text
                    // update and the change event it would raise.
                    if(Input.Text != this.Input.Text.ToUpper()) this.Input.Text = this.Input.Text.ToUpper();
                }
                internal async void OnOkClicked(object? s, EventArgs e)
                {
                    if (this.Closing) return;
                    this.Closing = true;
                    await this.State.Parent.Navigation.PopModalAsync();
                    this.State.Dialog.Completion.SetResult(this.Input.Text);
                }
                internal async void OnInputCompleted(object? s, EventArgs e)
                {
                    if (this.Closing) return;
                    this.Closing = true;
                    await this.State.Parent.Navigation.PopModalAsync();
                    this.State.Dialog.Completion.SetResult(this.Input.Text);
                }
                internal void OnAppearing(object? s, EventArgs e)
                {
                    // Unsubscribing makes the focus and selection happen only on the first
                    // appearance, not each time the page reappears.
                    this.DialogPage.Appearing -= this.AppearingHandler;
                    ZalvoVex.PlatformMaui.Api.TimerOneShot(this.DialogPage.Dispatcher, TimeSpan.FromMilliseconds(100), new Action(() =>
                    {
                        this.Input.Focus();
                        // An empty entry is only focused. Otherwise, for text such as "abc", the
                        // cursor is set to 0 with length 3, so the whole text is selected and
                        // typing replaces it.
                        if (this.Input.Text.Length > 0)
                        {
                            this.Input.CursorPosition = 0;
                            this.Input.SelectionLength = this.Input.Text.Length;
                        }
                    }));
                }
            }
        }
    }
}
