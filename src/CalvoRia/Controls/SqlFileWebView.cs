using System.Net;
using ZalvoVex.PlatformMaui;

namespace CalvoRia.Controls;

public class SqlFileWebView : WebView
{
    private readonly string[] images;

    public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(SqlFileWebView));

    public string Uri
    {
        get
        {
            return (string)(object)GetValue(UriProperty);
        }
        set
        {
            var uri = "file://" + WebUtility.UrlEncode(Path.Combine(Api.DefaultDirectory, value));

            if (this.images.Any(e => uri.EndsWith(e, StringComparison.InvariantCultureIgnoreCase)))
                base.Source = new UrlWebViewSource() { Url = $"file:///android_asset/imageviewer.html?img={uri}" };
            else
                base.Source = new UrlWebViewSource() { Url = $"file:///android_asset/pdfjs/web/viewer.html?file={uri}" };

            // Only the raw name is stored, so the getter returns it without the directory or the
            // encoding.
            SetValue(UriProperty, value);
        }
    }

    public SqlFileWebView() => this.images = ["jpg", "jpeg", "gif", "png", "apng", "svg", "bmp", "ico"];
}
