using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Shapes;
using MercatorApi;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Media;
using static MercatorApi.Api;
using PopupEventArgs = CommunityToolkit.Maui.Core.PopupEventArgs;
using Colors = Microsoft.Maui.Graphics.Colors;
using CommunityToolkit.Maui.Storage;
using System.Threading.Tasks;
using System.Web;
using CalvoRia.Controls;
using Button = Microsoft.Maui.Controls.Button;
#if ANDROID
using Android.Media;
#endif
#if ANDROID
using MediaFile = Android.Media.MediaScannerConnection;
using Android.Drawing;
using ZXing.Common;
using static Android.Icu.Text.CaseMap;
using static CalvoRia.MainPage;
using MercatorReadTags;
using ZalvoVex.PlatformMaui;
using ZXing.Aztec;
#if IOS
using Foundation;
#endif
#endif

namespace CalvoRia;

public static partial class Dialogs
{
    private partial class FileDialog
    {
        internal FileDialog(Page page, Button? b, string? file, string? title, bool cls, PenguinToTunnel.DelegateVoidNoParam? action, bool delete)
        {
            Completion = new TaskCompletionSource<bool>();
            View v;
            if (MercatorApi.Api.JustExt(file, caseIgnore: true).Equals("txt", StringComparison.InvariantCultureIgnoreCase))
            {
                v = new ScrollView
                {
                    Content = new Label
                    {
                        Text = FileToStr(System.IO.Path.Combine(ZalvoVex.PlatformMaui.Api.DefaultDirectory, file), System.Text.Encoding.UTF8),
                        Margin = new Thickness(10, 10, 10, 10),
                        BackgroundColor = Colors.White,
                        TextColor = Colors.Black
                    },
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
            }
            else
            {
                v = new SqlFileWebView
                {
                    Uri = file,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
            }
            var backButtonPage = new BackButtonPage
            {
                Content = v,
                Title = title ?? file
            };

            backButtonPage.Disappearing += (_, _) =>
            {
                if (b != null) b.IsEnabled = true;
                action?.Invoke();
                if (delete) DeletePdfFiles();
            };

            var downloadToolbarItem = new ToolbarItem
            {
                IconImageSource = "download2.png"
            };

            async Task saveFile()
            {
                var fileBytes = File.ReadAllBytes(System.IO.Path.Combine(ZalvoVex.PlatformMaui.Api.DefaultDirectory, file));
                var result = await FileSaver.Default.SaveAsync(file, new MemoryStream(fileBytes));

                if (result.Exception != null) StopException(page,result.Exception);
            }

            downloadToolbarItem.Clicked += async (s, e) =>
            {
                await page.Navigation.PopModalAsync();
                Completion.SetResult(true);
                await saveFile();

                if (delete) filesPdfToDelete.Add(System.IO.Path.Combine(ZalvoVex.PlatformMaui.Api.DefaultDirectory, file));
                if (cls) await page.Navigation.PopAsync();
            };

            backButtonPage.ToolbarItems.Add(downloadToolbarItem);

            var downloadToolbarItem2 = new ToolbarItem
            {
                IconImageSource = "download.png"
            };

            downloadToolbarItem2.Clicked += async (s, e) =>
            {
                await page.Navigation.PopModalAsync();
                Completion.SetResult(true);
                if (delete) DownloadThenDelete(file);
                else await saveFile();
                if (cls) await page.Navigation.PopAsync();
            };

            backButtonPage.ToolbarItems.Add(downloadToolbarItem2);

            var deleteToolbarItem = new ToolbarItem
            {
                IconImageSource = "clear.png"
            };

            async void del(object s, EventArgs e)
            {
                if (delete) DeleteFile(file);
                if (cls) await page.Navigation.PopAsync();
                await page.Navigation.PopModalAsync();
                Completion.SetResult(true);
            }

            backButtonPage.ToolbarItems.Add(deleteToolbarItem);
            deleteToolbarItem.Clicked += del;
            backButtonPage.BackButtonPressed+= del;


            page.Navigation.PushModalAsync(new NavigationPage(backButtonPage)
            {
                BarTextColor = Colors.White,
                BarBackgroundColor = Colors.Black
            });
        }
    }
}
