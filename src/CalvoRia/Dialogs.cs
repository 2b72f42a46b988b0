/*
 * Shows alerts, input popups, full-screen modal pages and file viewers on top of a given Page, and
 * hands the user's answer back as a Task. The input helpers share one pattern: create a
 * TaskCompletionSource, build a popup, add OK and Cancel buttons in a Grid, wire each button to
 * close the popup and complete the task, then show the popup and return the task without waiting
 * for it. Cancel yields null, and OK yields the entered value, or null for a number prompt whose
 * text does not parse. The modal-page helpers push a NavigationPage and complete their task from
 * toolbar or back-button handlers. Paths queued in filesPdfToDelete are removed on a background
 * thread by DeletePdfFiles.
 */
using CommunityToolkit.Maui.Views;
using MercatorApi;
using CalvoRia.Classes;
using ZalvoVex;
using ZalvoVex.Api;
using Microsoft.Maui.Layouts;
using Newtonsoft.Json.Linq;
using PenguinToTunnel;
using System.Collections.Concurrent;
using static Microsoft.Maui.ApplicationModel.Permissions;
namespace CalvoRia
{
    public static partial class Dialogs
    {
        /// <summary>
        /// The message is reduced only when both tags are present; in that case it is replaced by
        /// what Api.StrExtract returns for the two tags, so a text such as "Detail
        /// &lt;StopOnly&gt;Disk full&lt;/StopOnly&gt;" can show just the tagged part. With only one
        /// of the tags, the full message is shown unchanged.
        /// </summary>
        public static Task Stop(Page page, string message)
        {
            if (message.Contains("<StopOnly>") && message.Contains("</StopOnly>"))
                message=Api.StrExtract(message, "<StopOnly>", "</StopOnly>");
            return page.DisplayAlert("", message, "OK");
        }

        /// <summary>
        /// Same as the three-argument overload with an empty title.
        /// </summary>
        public static void StopException(Page page, Exception ex) => StopException(page, ex, "");

        /// <summary>
        /// The alert is not awaited, so LogException runs as soon as the alert is requested, not
        /// after it is dismissed. The text joins the outer message and one level of inner message
        /// with a newline; deeper inner exceptions are not shown. A null title is shown as empty
        /// but is passed to LogException as it is.
        /// </summary>
        public static void StopException(Page page, Exception ex, string title)
        {
            page.DisplayAlert(title ?? "", ex.Message +
                (ex.InnerException != null ? Environment.NewLine + ex.InnerException.Message : ""), "OK");
            ZalvoVex.PlatformMaui.Api.LogException(title, ex);
        }

        public static Task<bool> AnswerYesNo(Page page, string message)
        {
            // Completes with true when the localized Yes button is pressed; both captions come
            // from Api.Iif_langue for the current Api.ApiLangue.
            return page.DisplayAlert("", message, Api.Iif_langue(Api.ApiLangue, IifLangueEnum.Yes), Api.Iif_langue(Api.ApiLangue, IifLangueEnum.No));
        }

        public static Task<bool> AnswerOkCancel(Page page, string message)
        {
            // Completes with true for OK and false for the localized Cancel.
            return page.DisplayAlert("", message, "OK", Api.Iif_langue(Api.ApiLangue, IifLangueEnum.Cancel));
        }

        /// <summary>
        /// Uses two consecutive alerts with the same message because DisplayAlert offers only two
        /// buttons. If the first answer is Yes, the method returns Yes. Otherwise a second alert
        /// offers No and Cancel; accepting it returns No, and anything else returns Cancel. A No
        /// answer therefore takes two taps.
        /// </summary>
        async public static Task<YesNoCancel> AnswerYesNoCancel(Page page, string message)
        {
            if (await page.DisplayAlert("", message, Api.Iif_langue(Api.ApiLangue, IifLangueEnum.Yes), Api.Iif_langue(Api.ApiLangue, IifLangueEnum.No)))
                return YesNoCancel.Yes;
            if (await page.DisplayAlert("", message, Api.Iif_langue(Api.ApiLangue, IifLangueEnum.No), Api.Iif_langue(Api.ApiLangue, IifLangueEnum.Cancel)))
                return YesNoCancel.No;
            return YesNoCancel.Cancel;
        }

        /// <summary>
        /// The returned task completes when the user closes the page, not when it is shown.
        /// </summary>
        public static Task ShowLargeString(Page page, string title, string message, bool popPageAfterClose = false, bool allowShare = false)
        {
            var result = new TaskCompletionSource();
            var scrollview = new ScrollView { Content = new Label { Text = message, Margin = new Thickness(10) } };
            var backButtonPage = new BackButtonPage() { Content = scrollview, Title = title };
            var toolbarClose = new ToolbarItem() { IconImageSource = "clear.png" };
            // Shared by the close toolbar item and the page's back-button event. It pops this
            // modal first, then completes the task, and only then pops the caller's page if
            // popPageAfterClose is set.
            EventHandler funcClose = async (_, _) =>
            {
                await page.Navigation.PopModalAsync();
                result.SetResult();
                if (popPageAfterClose)
                    await page.Navigation.PopAsync();
            };
            if(allowShare)
            {
                // Each tap writes the whole message to a .txt file in the cache directory, named
                // from Language.nu0nf("Content"), and overwrites any earlier copy. It then opens
                // the system share sheet for that file.
                var toolbarDownload = new ToolbarItem() { IconImageSource = "download.png" };
                toolbarDownload.Clicked += async (_, _) =>
                {
                    var filename = Language.nu0nf("Content") + ".txt";
                    System.IO.File.WriteAllText(System.IO.Path.Combine(FileSystem.CacheDirectory, filename), message);
                    await Share.RequestAsync(new ShareFileRequest(filename, new ShareFile(System.IO.Path.Combine(FileSystem.CacheDirectory, filename))));
                };
                backButtonPage.ToolbarItems.Add(toolbarDownload);
            }
            backButtonPage.ToolbarItems.Add(toolbarClose);
            toolbarClose.Clicked += funcClose;
            backButtonPage.BackButtonPressed += funcClose;
            // The push is not awaited, so the method returns the pending task at once.
            page.Navigation.PushModalAsync(new NavigationPage(backButtonPage)
            {
                BarTextColor = Colors.White,
                BarBackgroundColor = Colors.Black
            });
            return result.Task;
        }

        /// <summary>
        /// Completes with the entered text on OK, or null on Cancel; upperCase is passed on to the
        /// popup's UpperCase property.
        /// </summary>
        public static Task<string> AskString(Page page, string message, string defaultText = "", bool upperCase=false)
        {
            var result = new TaskCompletionSource<string>();

            var modal = new PopupAskString()
            {
                Message = message,
                Text = defaultText,
                UpperCase = upperCase
            };

            // Reads modal.Text at the moment of the click, so edits made up to that point are
            // included.
            Action acceptAction = () =>
            {
                result.SetResult(modal.Text);
            };

            // Both captions come from HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD lookups, and every
            // popup in this class uses the same two keys.
            var btn_ok = new Button() { Text = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("P99Yt2Sy"), WidthRequest = 120 };
            var btn_cancel = new Button() { Text = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("LlNn1VWH"), WidthRequest = 120 };

            // Row 0 is a star row left empty and row 1 holds the buttons, so the buttons sit at
            // the bottom of the added area. Each child entry is {view, column, row}, which puts OK
            // on the left and Cancel on the right here.
            modal.Content.Add(new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition (GridLength.Auto),
                    new ColumnDefinition (GridLength.Auto)
                },
                RowDefinitions =
                {
                    new RowDefinition (GridLength.Star),
                    new RowDefinition (GridLength.Auto),
                },
                Children =
                {
                    {btn_ok, 0, 1 },
                    {btn_cancel, 1, 1 }
                }
            });

            // The popup is closed before the task is completed, so code awaiting the result
            // resumes after the close has been requested.
            btn_ok.Clicked += (s, e) =>
            {
                modal.Close();
                acceptAction();
            };

            btn_cancel.Clicked += (s, e) =>
            {
                modal.Close();
                result.SetResult(null);
            };

            page.ShowPopup(modal);

            return result.Task;
        }

        /// <summary>
        /// Completes with a two-element array {Text1, Text2} on OK, or null on Cancel. Unlike
        /// AskString, Cancel is in column 0 and OK in column 1.
        /// </summary>
        public static Task<string[]> Ask2Strings(Page page, string message, string defaultText1 = "", string defaultText2 = "", bool upperCase = false)
        {
            var result = new TaskCompletionSource<string[]>();

            var modal = new Popup2Entry()
            {
                Message = message,
                Text1=defaultText1,
                Text2=defaultText2,
                UpperCase = upperCase
            };

            var btn_ok = new Button() { Text = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("P99Yt2Sy"), WidthRequest = 120 };
            var btn_cancel = new Button() { Text = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("LlNn1VWH"), WidthRequest = 120 };

            modal.Content.Add(new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition (GridLength.Auto),
                    new ColumnDefinition (GridLength.Auto)
                },
                RowDefinitions =
                {
                    new RowDefinition (GridLength.Star),
                    new RowDefinition (GridLength.Auto),
                },
                Children =
                {
                    {btn_cancel, 0, 1 },
                    {btn_ok, 1, 1 }
                }
            });

            btn_ok.Clicked += (s, e) =>
            {
                // Here the result is set before Close, which is the reverse of the order in
                // AskString.
                result.SetResult(new string[2] { modal.Text1, modal.Text2 });
                modal.Close();
            };

            btn_cancel.Clicked += (s, e) =>
            {
                result.SetResult(null);
                modal.Close();
            };

            page.ShowPopup(modal);

            return result.Task;
        }

        /// <summary>
        /// Same flow as AskString, but it uses the memo popup, whose layout is stretched and whose
        /// message label is restyled before the buttons are added.
        /// </summary>
        public static Task<string> AskMemo(Page page, string message, string defaultText="")
        {
            var result = new TaskCompletionSource<string>();

            var modal = new PopupAskStringMemo()
            {
                Message = message,
                Text = defaultText,
            };

            Action acceptAction = () =>
            {
                result.SetResult(modal.Text);
            };

            var btn_ok = new Button() { Text = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("P99Yt2Sy"), WidthRequest = 120 };
            var btn_cancel = new Button() { Text = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("LlNn1VWH"), WidthRequest = 120 };

            // The popup's named stack layout is set to fill vertically, and the label named
            // LabelMessage takes its style from the dynamic resource LabelGreenStyle, so the style
            // follows later changes to that resource.
            modal.FindByName<VerticalStackLayout>("PopupVerticalStackLayout").VerticalOptions = LayoutOptions.Fill;
            ((Label)modal.FindByName("LabelMessage")).SetDynamicResource(Label.StyleProperty, "LabelGreenStyle");
            modal.FindByName<VerticalStackLayout>("PopupVerticalStackLayout").VerticalOptions = LayoutOptions.Fill;

            modal.Content.Add(new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition (GridLength.Auto),
                    new ColumnDefinition (GridLength.Auto)
                },
                RowDefinitions =
                {
                    new RowDefinition (GridLength.Star),
                    new RowDefinition (GridLength.Auto),
                },
                Children =
                {
                    {btn_ok, 0, 1 },
                    {btn_cancel, 1, 1 }
                }
            });

            btn_ok.Clicked += (s, e) =>
            {
                modal.Close();
                acceptAction();
            };

            btn_cancel.Clicked += (s, e) =>
            {
                modal.Close();
                result.SetResult(null);
            };

            page.ShowPopup(modal);

            return result.Task;
        }

        /// <summary>
        /// Completes with the popup's Value on OK, or null on Cancel; withTime is passed on to the
        /// popup's WithTime property.
        /// </summary>
        public static Task<DateTime?> AskDateTime(Page page, string message, DateTime defaultValue, bool withTime=false)
        {
            var result = new TaskCompletionSource<DateTime?>();

            var modal = new PopupAskDate()
            {
                Message = message,
                Value = defaultValue,
                WithTime=withTime,
                Margin = new Thickness(10)
            };

            Action acceptAction = () =>
            {
                // The popup's focus is set to PageComponentsEnum.None before modal.Value is read
                // for the result.
                modal.SetFocus(BasePopup.PageComponentsEnum.None);
                result.SetResult(modal.Value);
            };

            var btn_ok = new Button() { Text = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("P99Yt2Sy"), WidthRequest = 120 };
            var btn_cancel = new Button() { Text = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("LlNn1VWH"), WidthRequest = 120 };

            modal.Content.Add(new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition (GridLength.Auto),
                    new ColumnDefinition (GridLength.Auto)
                },
                RowDefinitions =
                {
                    new RowDefinition (GridLength.Star),
                    new RowDefinition (GridLength.Auto),
                },
                Children =
                {
                    {btn_ok, 0, 1 },
                    {btn_cancel, 1, 1 }
                }
            });

            btn_ok.Clicked += (s, e) =>
            {
                modal.Close();
                acceptAction();
            };

            btn_cancel.Clicked += (s, e) =>
            {
                modal.Close();
                result.SetResult(null);
            };

            page.ShowPopup(modal);
            // Focus is requested only after ShowPopup has been called.
            modal.SetFocus();

            return result.Task;
        }
        /// <summary>
        /// The default is shown with decimal.ToString in the current culture, and OK parses the
        /// text with decimal.TryParse in the same culture. For example, "12,5" in a culture that
        /// uses a comma gives 12.5. Text that does not parse completes the task with null, which
        /// callers cannot tell apart from Cancel.
        /// </summary>
        public static Task<decimal?> AskDecimal(Page page, string message, int decimals, decimal defaultValue = 0)
        {
            var result = new TaskCompletionSource<decimal?>();

            var modal = new PopupAskDecimal()
            {
                Message = message,
                Value=defaultValue.ToString()
            };

            var btn_ok = new Button() { Text = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("P99Yt2Sy"), WidthRequest = 120 };
            var btn_cancel = new Button() { Text = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("LlNn1VWH"), WidthRequest = 120 };

            modal.Content.Add(new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition (GridLength.Auto),
                    new ColumnDefinition (GridLength.Auto)
                },
                RowDefinitions =
                {
                    new RowDefinition (GridLength.Star),
                    new RowDefinition (GridLength.Auto),
                },
                Children =
                {
                    {btn_ok, 0, 1 },
                    {btn_cancel, 1, 1 }
                }
            });

            btn_ok.Clicked += (s, e) =>
            {
                // The text is parsed while the popup is still open and is closed only afterwards.
                decimal? result2 = decimal.TryParse(modal.Value, out decimal output) ? output : (decimal?)null;
                modal.Close();
                result.SetResult(result2);
            };

            btn_cancel.Clicked += (s, e) =>
            {
                modal.Close();
                result.SetResult(null);
            };

            page.ShowPopup(modal);

            return result.Task;
        }

        /// <summary>
        /// Reuses the two-entry popup with the defaults formatted by ToString. The result is an
        /// array only when both fields parse: "3" and "4" give {3, 4}, while "3" and "x" give null,
        /// the same result as Cancel.
        /// </summary>
        public static Task<decimal[]> Ask2Decimals(Page page, string message, int decimals1, int decimals2, decimal defaultValue1 = 0, decimal defaultValue2 = 0)
        {
            var result = new TaskCompletionSource<decimal[]>();

            var modal = new Popup2Entry()
            {
                Message = message,
                Text1 = defaultValue1.ToString(),
                Text2 = defaultValue2.ToString(),
            };

            var btn_ok = new Button() { Text = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("P99Yt2Sy"), WidthRequest = 120 };
            var btn_cancel = new Button() { Text = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("LlNn1VWH"), WidthRequest = 120 };

            modal.Content.Add(new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition (GridLength.Auto),
                    new ColumnDefinition (GridLength.Auto)
                },
                RowDefinitions =
                {
                    new RowDefinition (GridLength.Star),
                    new RowDefinition (GridLength.Auto),
                },
                Children =
                {
                    {btn_cancel, 0, 1 },
                    {btn_ok, 1, 1 }
                }
            });

            btn_ok.Clicked += (s, e) =>
            {
                modal.Close();
                // Unlike AskDecimal, both texts are read after Close has been called.
                decimal? result1 = decimal.TryParse(modal.Text1, out decimal output1) ? output1 : null;
                decimal? result2 = decimal.TryParse(modal.Text2, out decimal output2) ? output2 : null;
                result.SetResult(result1.HasValue && result2.HasValue ? new decimal[2] { result1.Value, result2.Value } : null);
            };

            btn_cancel.Clicked += (s, e) =>
            {
                modal.Close();
                result.SetResult(null);
            };

            page.ShowPopup(modal);

            return result.Task;
        }

        /// <summary>
        /// Each row is a bold label whose Text is bound to bindedProperty; the default "." binds to
        /// the item itself, so string items show as they are. The popup has no OK or Cancel
        /// buttons, so the task completes only when a row is tapped.
        /// </summary>
        public static Task<T> AskList<T>(Page page, string message, IEnumerable<T> itemsSource, string bindedProperty=".", T defaultValue=default)
        {
            var result = new TaskCompletionSource<T>();

            var listView = new ListView
            {
                ItemsSource = itemsSource,
                ItemTemplate = new DataTemplate(() =>
                {
                    var label = new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 15,
                        Margin = new Thickness(0, 10, 0, 0),
                        VerticalOptions = LayoutOptions.Center,
                        Padding = new Thickness(10,0,10,0)
                    };
                    label.SetBinding(Label.TextProperty, bindedProperty);
                    var viewCell = new ViewCell { View = label };
                    return viewCell;
                }),
                Margin = new Thickness(10)
            };
            // The row is preselected only if itemsSource contains an item equal to defaultValue.
            listView.SelectedItem = defaultValue;

            var popup = new PopupSelectList()
            {
                Message = message
            };
            popup.FindByName<VerticalStackLayout>("PopupVerticalStackLayout").VerticalOptions = LayoutOptions.Fill;
            // Background and stroke use the dynamic resources whiteToBlack and blackToWhite, so
            // they follow changes to those resources, such as a theme switch.
            popup.SetDynamicResource(Border.BackgroundColorProperty, "whiteToBlack");
            popup.SetDynamicResource(Border.StrokeProperty, "blackToWhite");

            Grid grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                ColumnDefinitions =
                {
                    new ColumnDefinition (GridLength.Star),
                },
                RowDefinitions =
                {
                    new RowDefinition (GridLength.Star),
                },
                Margin = new Thickness(10),
                Children =
                {
                    {listView, 0, 0 }
                }
            };
            // The list sits in a bordered box with a requested height of 400, so long lists scroll
            // inside the box instead of stretching the popup.
            Border borderListView = new Border()
            {
                Stroke = Colors.LightGray,
                StrokeThickness = 2,
                HeightRequest = 400,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Content = grid
            };
            popup.Content.Add(borderListView);

            listView.ItemTapped += (s, e) =>
            {
                // A tap that carries no item is ignored and the task stays pending. Otherwise the
                // item is cast to T, the task is completed, and then the popup is closed.
                if (e.Item == null) return;
                T selectedItem = (T)e.Item;
                result.SetResult(selectedItem);
                popup.Close();
            };

            page.ShowPopup(popup);

            return result.Task;
        }

        /// <summary>
        /// Completes with the signature as PNG bytes when the ok toolbar item is used, or with null
        /// when the page is left through the clear toolbar item or the back button.
        /// </summary>
        public static Task<byte[]> ShowSignPad(Page page, Button button, string msg = null)
        {
            var result = new TaskCompletionSource<byte[]>();

            var sign = new SignaturePadView
            {
                BackgroundColor = Colors.White,
                FromColor = Colors.Black,
                PenColor = Colors.Black,
                StrokeWidth = 10
            };
            Image iBack;
            // The watermark image is chosen by the requested theme; if Application.Current is
            // null, the comparison is false and back_black is used.
            if (Application.Current?.RequestedTheme == AppTheme.Light)
                iBack = new Image { Source = "back_white", Opacity = 0.1, WidthRequest = 350, HeightRequest = 170, Aspect = Aspect.AspectFit };
            else
                iBack = new Image { Source = "back_black", Opacity = 0.1, WidthRequest = 350, HeightRequest = 170, Aspect = Aspect.AspectFit };

            var stackMessage = new VerticalStackLayout { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            var iMessage= new Image { Source = "signaturewindow.png", WidthRequest = 40, HeightRequest = 40 };
            SetTextColor(iMessage, "white", "black");
            var lMessage = new Label { HorizontalTextAlignment = TextAlignment.Center, Text = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("paqt4p9H") };
            lMessage.SetDynamicResource(Label.TextColorProperty, "darkgrayToLightgray");
            stackMessage.Add(iMessage); 
            stackMessage.Add(lMessage);

            var clearButton = new ImageButton {HeightRequest=50, Source= "repetir.png" };

            var bottomButtons = new HorizontalStackLayout { Spacing = 2, VerticalOptions = LayoutOptions.End };
            bottomButtons.Add(clearButton);

            // The Grid has no row or column definitions, so all four children share one cell and
            // are stacked in order: the watermark at the bottom, then the pad and the message, and
            // the clear button on top, aligned to the bottom edge.
            BackButtonPage signaturePage = new BackButtonPage
            {
                Padding = 0,
                Margin = 0,
                Content = new Grid
                {
                    Margin = new Thickness(0, 40),
                    Children = { iBack, sign, stackMessage, bottomButtons }
                }
            };
            page.Navigation.PushModalAsync(new NavigationPage(signaturePage)
            {
                BarTextColor = Colors.White,
                BarBackgroundColor = Colors.Black
            });

            // This is the cancel path: the modal is popped first, then the task completes with
            // null.
            EventHandler clearEnd = async (s, e) =>
            {
                await page.Navigation.PopModalAsync();
                result.SetResult(null);
            };

            ToolbarItem toolbarBack = new ToolbarItem() { IconImageSource = "clear.png" };
            toolbarBack.Clicked += clearEnd;
            // Title and subtitle come from HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD lookups, in the
            // same way as the popup button captions.
            signaturePage.Title = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("vQdvNG9f"); 
            signaturePage.Subtitle = HFIIIPKGEGGAGFDMCNGEDCPOBKMEGLEJHLCD.HFIIICBMBNDFBKCHCPECGDINIEENMPJACJNC("jmVrHjjW"); 
            signaturePage.ToolbarItems.Add(toolbarBack);

            signaturePage.BackButtonPressed += clearEnd;

            ToolbarItem toolbarForward = new ToolbarItem() { IconImageSource = "ok.png" };
            // This is the accept path: the modal is popped, the pad's strokes are exported as a
            // PNG stream and copied into a MemoryStream, and the task completes with its bytes.
            toolbarForward.Clicked += async (s, e) =>
            {
                await page.Navigation.PopModalAsync();
                MemoryStream ms = new MemoryStream();
                (await sign.GetImageStreamAsync(SignatureImageFormat.Png)).CopyTo(ms);
                result.SetResult(ms.ToArray());
            };
            signaturePage.ToolbarItems.Add(toolbarForward);

            // Clearing only wipes the strokes, and the page stays open.
            clearButton.Clicked += (object sender, EventArgs e) =>
            {
                sign.Clear();
            };

            signaturePage.Appearing += (s, e) => { ChangeEvent(); };

            void ChangeEvent()
            {
            };

            return result.Task;
        }

        /// <summary>
        /// Thread-safe bag of file paths waiting for deletion; this class only drains it, in
        /// DeletePdfFiles.
        /// </summary>
        internal static ConcurrentBag<string> filesPdfToDelete = new();
        /// <summary>
        /// Runs on the thread pool and is not awaited. It takes paths until the bag is empty, and
        /// paths added while the loop is running may be picked up too. A failed delete is ignored
        /// and its path is not requeued.
        /// </summary>
        public static void DeletePdfFiles()
        {
            Task.Run(() =>
            {
                while (true)
                {
                    if (!filesPdfToDelete.TryTake(out var file)) break;
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                    }
                }
            });
        }

        /// <summary>
        /// The task is completed with true as soon as the push is started. It does not wait for the
        /// PDF page to appear or close, so awaiting callers resume immediately.
        /// </summary>
        public static Task<bool> ShowFile(Page page, Button button, string fileName, string forcedTitle=null, bool popPageAfterClose=false, DelegateVoidNoParam delegateDisappearing = null, bool deleteFileAfter = false)
        {
            var result = new TaskCompletionSource<bool>();
            page.Navigation.PushModalAsync(new PdfViewPage(page, fileName, forcedTitle, popPageAfterClose, delegateDisappearing, deleteFileAfter));
            result.SetResult(true);
            return result.Task;
        }

        /// <summary>
        /// The file is looked up at Api.BaseDirectory/SQL/fileFullName. If it is missing, an alert
        /// that is not awaited is shown and the task completes with false. Otherwise SqlFilePage
        /// receives fileFullName (not the combined path) and the task completes with true.
        /// </summary>
        public static Task<bool> ShowSqlFile(Page page, Button button, ActivityIndicator activityIndicator, string fileFullName, string forcedTitle = null, bool popPageAfterClose = false, DelegateVoidNoParam delegateDisappearing = null)
        {
            var result = new TaskCompletionSource<bool>();
            var file = @$"{Api.BaseDirectory}/SQL/{fileFullName}";
            if(!File.Exists(file))
            {
                Dialogs.Stop(page, Language.nu0nf("DocumentNotFound") + $"\n{fileFullName}");
                result.SetResult(false);
            }
            else
            {
                page.Navigation.PushModalAsync(new SqlFilePage(page, button, activityIndicator, fileFullName, forcedTitle, popPageAfterClose, delegateDisappearing));
                result.SetResult(true);
            }
            return result.Task;
        }

        public static async Task<bool> ShowReport(Page page, Button button, ActivityIndicator activityIndicator, ReportFromButtonDescriptor reportFromButtonDescriptor)
        {
            var result = new TaskCompletionSource<bool>();
            // Reads the Api.ReportTable record whose ReportViewName matches the descriptor's
            // Report and whose ReportPublished is true, joining the two conditions with "and".
            // DB_READ_ERROR_DONT_SHOW_DIALOG is passed as true, and on failure this method shows
            // Api.CommonMessageError itself.
            bool flag = await Api.DatabaseRead(out _, out _, out Guid reportId, out string reportViewName, Api.ReportTable,
                new string[] { "ReportViewName" },
                new object[] { reportFromButtonDescriptor.Report },
                new object[] { "ReportPublished", true },
                new object[] { "AndOr", " and " },
                new object[] { API_Server.DB_READ_RECEIVE_TABLE_FIELDS, false },
                new object[] { API_Server.DB_READ_ERROR_DONT_SHOW_DIALOG, true });
            if (!flag)
            {
                await Dialogs.Stop(page, Api.CommonMessageError);
                result.SetResult(false);
            }
            else
            {
                // On success, the Guid and view name from the read, plus the descriptor's
                // AditionalFilters, go to ReportPage, and the method waits for the push to finish
                // before returning true.
                await page.Navigation.PushModalAsync(new ReportPage(page, button, activityIndicator, reportId, reportViewName, reportFromButtonDescriptor.AditionalFilters));
                result.SetResult(true);
            }
            return await result.Task;
        }

        /// <summary>
        /// Reads the whole file at Api.PathToCopyLog and shows it on a large-text page titled with
        /// Language.nu0nf("ListOfError"), without sharing and without popping the caller. The task
        /// completes when that page is closed.
        /// </summary>
        public static async Task ShowErrors(Page page)
        {
            var message = await FileUtils.ReadAllTextAsync(Api.PathToCopyLog);
            await Dialogs.ShowLargeString(page, Language.nu0nf("ListOfError"), message);
        }
    }
}
