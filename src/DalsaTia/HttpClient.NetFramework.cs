/*
 * The synchronous members of System.Net.Http that .NET Framework lacks and HttpClient.cs calls:
 * Send(request) and HttpContent.ReadAsStream(); GetResponseStream(), which Freedelity reads replies
 * with, is the reply's content as a stream.
 */
#if NETFRAMEWORK
using System.IO;
using System.Net.Http;

namespace DalsaTia
{
    public partial class HttpClient
    {
        public HttpResponseMessage Send(HttpRequestMessage request) => SendAsync(request).GetAwaiter().GetResult();
    }

    internal static class HttpContentExtensions
    {
        internal static Stream ReadAsStream(this HttpContent content) => content.ReadAsStreamAsync().GetAwaiter().GetResult();
        internal static Stream GetResponseStream(this HttpResponseMessage response) => response.Content.ReadAsStream();
    }
}
#endif
