/*
 * Wraps System.Net.Http.HttpClient as a stateful request object. Callers set Url, Method,
 * ContentType, Accept and Headers, then call one of the Get, Post, Put, Patch or Delete helpers,
 * which set the method field and pass into SendData or SendDataAsync. Those two build the body
 * from a string, bytes or prepared content, attach the headers collection, send, turn a
 * non-success status into an error message, and map the reply to a container type or a
 * JSON-deserialized T. Failures come back through an out string or the tuple's Error element
 * rather than as exceptions. Download methods report through events instead, and DownloadFileAsync
 * shares one cancellation source with CancelAsync and IsBusy.
 */
using ValreZo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using Image = System.Drawing.Image;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DalsaTia
{
    // Custom HttpClient wrapper that provides easy-to-use methods for HTTP operations
    // with additional functionality like JSON serialization, progress tracking, and error handling
    public partial class HttpClient : System.Net.Http.HttpClient
    {
        // Private fields to store content type, accept header, URL, and cancellation token
        private string contentType;
        /// <summary>
        /// Holds the Accept value after any parameters are cut off, so the getter returns the bare
        /// media type, not the string that was assigned.
        /// </summary>
        private string accept;
        /// <summary>
        /// Set directly by the Create factories and passed as the request URI by SendData and
        /// SendDataAsync; the download methods take their own URI and ignore it.
        /// </summary>
        internal string url;
        /// <summary>
        /// Non-null only while DownloadFileAsync runs; IsBusy reads it and CancelAsync signals it,
        /// and the download's finally block disposes it and sets it back to null.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        // Collection of headers with custom Add method that supports "Key: Value" format
        public HeadersCollection Headers { get; } = new HeadersCollection();

        // HTTP method (GET, POST, PUT, etc.) used for the next request
        internal HttpMethod method = HttpMethod.Get;

        // Default constructor
        public HttpClient() : base() { }

        // Constructor with custom HTTP handler
        public HttpClient(HttpClientHandler handler) : base(handler) { }

        // Constructor with X509 certificate for client authentication
        public HttpClient(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
            : base(new HttpClientHandler { ClientCertificates = { certificate } }) { }

        // Content type for POST/PUT requests. If contains ";", takes only the first part
        public string ContentType
        {
            get { return contentType; }
            set
            {
                // Keeps only the media type, so "application/json; charset=utf-8" is stored as
                // "application/json"; the charset comes from the Encoding argument when SendData
                // builds a StringContent.
                contentType = value;
                if (contentType?.Contains(";") == true)
                    contentType = contentType.Split(';')[0];
            }
        }

        // Accept header for the response format. Automatically parses and sets proper Accept header
        public string Accept
        {
            get { return accept; }
            set
            {
                // A null or empty value is stored but leaves the existing default Accept headers
                // as they are.
                accept = value;
                if (!String.IsNullOrEmpty(value))
                {
                    // For example, "text/html; q=0.9" becomes "text/html" before it is parsed into
                    // a MediaTypeWithQualityHeaderValue.
                    if (accept.Contains(";"))
                        accept = accept.Split(';')[0];
                    // Clearing first means the default Accept header carries only the latest media
                    // type and does not grow with each assignment.
                    if (base.DefaultRequestHeaders.Accept.Any())
                        base.DefaultRequestHeaders.Accept.Clear();
                    base.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(accept));
                }
            }
        }

        // Request timeout in milliseconds. Converts to/from TimeSpan internally
        public new int Timeout
        {
            // Convert.ToInt32 rounds the double, so a base timeout of 1.5 ms reads back as 2.
            get => Convert.ToInt32(base.Timeout.TotalMilliseconds);
            // The value is in milliseconds, so 30000 sets 30 seconds; the base setter rejects zero
            // and negatives other than -1 (infinite), and it throws once the client has sent its
            // first request.
            set => base.Timeout = new TimeSpan(0, 0, 0, 0, value);
        }

        // HTTP method as string (GET, POST, PUT, DELETE, PATCH). Throws exception for invalid methods
        public new string Method
        {
            // HttpMethod.ToString yields the verb name, and ToUpper keeps the result in the same
            // form the setter accepts.
            get { return method.ToString().ToUpper(); }
            set
            {
                // Matching ignores case, so "post" selects POST; any other verb, such as HEAD,
                // throws and leaves the previous method in place.
                if (value.Equals("GET", StringComparison.InvariantCultureIgnoreCase))
                    method = HttpMethod.Get;
                else if (value.Equals("POST", StringComparison.InvariantCultureIgnoreCase))
                    method = HttpMethod.Post;
                else if (value.Equals("PUT", StringComparison.InvariantCultureIgnoreCase))
                    method = HttpMethod.Put;
                else if (value.Equals("PATCH", StringComparison.InvariantCultureIgnoreCase))
                    method = new HttpMethod("PATCH");
                else if (value.Equals("DELETE", StringComparison.InvariantCultureIgnoreCase))
                    method = HttpMethod.Delete;
                else
                    throw new ApplicationException($"Method \"{value ?? "null"}\" is invalid!");
            }
        }

        // Target URL for the request
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        // Parsed URI from current URL string. Returns null if URL is empty
        public Uri RequestUri => !String.IsNullOrEmpty(url) ? new Uri(url) : null;

        // Factory method to create HttpClient with specified URL
        public static HttpClient Create(string url) => new HttpClient { url = url };

        // Factory method to create HttpClient with URL and X509 certificate
        public static HttpClient Create(string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate) =>
            new HttpClient(certificate) { url = url };

        // Synchronous POST request with form-urlencoded data
        public T PostFormUrlEncoded<T>(Dictionary<string, string> data, Encoding encoding, out string error, ValreZoClass.JsonResultUpdater jsonResultUpdater = null)
        {
            // The form content is passed as prepared content, so SendData does not dispose it;
            // this using block does once the reply is parsed. Because the data string is null, the
            // encoding is used only to decode the JSON reply.
            method = HttpMethod.Post;
            using (var content = new FormUrlEncodedContent(data))
                return SendData<T>(null, encoding, null, content, out error, jsonResultUpdater);
        }

        // Asynchronous POST request with form-urlencoded data
        public async Task<(T Result, string Error)>
            PostFormUrlEncodedAsync<T>(Dictionary<string, string> data, Encoding encoding, ValreZoClass.JsonResultUpdater jsonResultUpdater = null)
        {
            // The await runs inside the using block, so the form content is disposed only after
            // the request and parsing have completed.
            method = HttpMethod.Post;
            using (HttpContent formContent = new FormUrlEncodedContent(data))
                return await SendDataAsync<T>(null, encoding, null, formContent, jsonResultUpdater);
        }

        // Synchronous GET request
        public T GetData<T>(out string error)
        {
            // With data and bytes both null, SendData sends the request without a body.
            method = HttpMethod.Get;
            return SendData<T>(null, null, null, null, out error);
        }

        // Synchronous GET request with optional JSON result transformation
        public T GetData<T>(ValreZoClass.JsonResultUpdater jsonResultUpdater, out string error)
        {
            method = HttpMethod.Get;
            return SendData<T>(null, null, null, null, out error, jsonResultUpdater);
        }

        // Synchronous POST request with string data (UTF-8 encoding)
        public T PostData<T>(string data, out string error)
        {
            method = HttpMethod.Post;
            // When ContentType is set it becomes the body's media type; otherwise StringContent
            // labels the body text/plain with a UTF-8 charset.
            return SendData<T>(data, Encoding.UTF8, null, null, out error);
        }

        // Synchronous POST request with string data and custom encoding
        public T PostData<T>(string data, Encoding encoding, out string error)
        {
            method = HttpMethod.Post;
            return SendData<T>(data, encoding, null, null, out error);
        }

        // Synchronous POST request with string data and JSON result transformation
        public T PostData<T>(string data, ValreZoClass.JsonResultUpdater jsonResultUpdater, out string error)
        {
            method = HttpMethod.Post;
            return SendData<T>(data, Encoding.UTF8, null, null, out error, jsonResultUpdater);
        }

        // Synchronous POST request with binary data
        public T PostData<T>(byte[] data, out string error)
        {
            method = HttpMethod.Post;
            // Encoding is null here, so the JSON reply is decoded with the UTF-8 fallback in
            // SendData.
            return SendData<T>(null, null, data, null, out error);
        }

        // Synchronous DELETE request
        public T DeleteData<T>(out string error)
        {
            // Sends no body; the reply is still deserialized into T.
            method = HttpMethod.Delete;
            return SendData<T>(null, null, null, null, out error);
        }

        // Synchronous PUT request with string data (UTF-8 encoding)
        public T PutData<T>(string data, out string error)
        {
            method = HttpMethod.Put;
            // Same path as PostData with UTF-8; only the verb differs.
            return SendData<T>(data, Encoding.UTF8, null, null, out error);
        }

        // Synchronous PUT request with string data and custom encoding
        public T PuData<T>(string data, Encoding encoding, out string error)
        {
            // Behaves as PutData but with the caller's encoding for both the body and the JSON
            // reply.
            method = HttpMethod.Put;
            return SendData<T>(data, encoding, null, null, out error);
        }

        // Synchronous POST/PATCH request with string data (UTF-8 encoding)
        public T PostPatchData<T>(ValreZoClass.PostPachEnum postPatch, string data, out string error)
        {
            // Fixes the encoding at UTF-8 and passes the choice of verb on to the overload below.
            return PostPatchData<T>(postPatch, data, Encoding.UTF8, out error);
        }

        // Synchronous POST/PATCH request with string data and custom encoding
        public T PostPatchData<T>(ValreZoClass.PostPachEnum postPatch, string data, Encoding encoding, out string error)
        {
            // An enum value other than POST or PATCH throws here, before SendData is called, so
            // this exception reaches the caller instead of being turned into the error string.
            if (postPatch == ValreZoClass.PostPachEnum.POST)
                method = HttpMethod.Post;
            else if (postPatch == ValreZoClass.PostPachEnum.PATCH)
                method = new HttpMethod("PATCH");
            else
                throw new ApplicationException("PostPatchData method supports only POST and PATCH methods!");
            return SendData<T>(data, encoding, null, null, out error);
        }

        // Core method for synchronous HTTP operations. Handles content creation, request sending, and response parsing
        private T SendData<T>(string data, Encoding encoding, byte[] bytes, HttpContent alreadyPreparedContent, out string error, ValreZoClass.JsonResultUpdater jsonResultUpdater = null)
        {
            // Starts as null so that a successful call leaves error null; every failure below sets
            // it.
            error = null;

            // Records whether this method owns the content: content built here is disposed in
            // finally, while prepared content stays with the caller.
            bool httpContentCreateHere = true;
            HttpContent content;
            // Prepared content takes priority, then bytes, then the string. For example, bytes
            // with ContentType "image/png" get an explicit Content-Type header; a string with no
            // ContentType and UTF-8 gives "text/plain; charset=utf-8"; null data and null bytes
            // send no body.
            if (alreadyPreparedContent != null)
            {
                content = alreadyPreparedContent;
                httpContentCreateHere = false;
            }
            else if (bytes != null && ContentType != null)
            {
                content = new ByteArrayContent(bytes);
                content.Headers.Add("Content-Type", ContentType);
            }
            else if (bytes != null) content = new ByteArrayContent(bytes);
            else if (data == null) content = null;
            else if (ContentType == null && encoding == null) content = new StringContent(data);
            else if (ContentType == null) content = new StringContent(data, encoding);
            else content = new StringContent(data, encoding ?? Encoding.UTF8, ContentType);

            try
            {
                // A relative url is resolved against BaseAddress by the base client; an absolute
                // url is used as given.
                using (HttpRequestMessage request = new HttpRequestMessage(method, url))
                {
                    if (content != null)
                        request.Content = content;
                    // The collection's headers are added to this request only, on top of
                    // DefaultRequestHeaders such as Accept.
                    Headers.AddHeadersToRequest(request);
                    // Send is the blocking counterpart of SendAsync, so the calling thread waits
                    // for the whole exchange.
                    using (HttpResponseMessage response = Send(request))
                    {
                        // For a failed status the body is read into error and then wrapped in an
                        // exception, e.g. "StatusCode = 404 : Not Found" followed by the body on a
                        // new line; the catch below then replaces error with that whole message.
                        if (!response.IsSuccessStatusCode && response.Content != null)
                        {
                            using (var errorStreamReader = new StreamReader(response.Content.ReadAsStream()))
                            {
                                error = errorStreamReader.ReadToEnd();
                                throw new ApplicationException(
                                    $"StatusCode = {(int)response.StatusCode} : {response.ReasonPhrase}{(!String.IsNullOrEmpty(error) ? "\r\n" + error : "")}");
                            }
                        }

                        // This throws HttpRequestException for a non-success status whose content
                        // is null, which the branch above does not handle.
                        response.EnsureSuccessStatusCode();

                        // Container types are matched exactly and handled before JSON, so these
                        // replies are never deserialized.
                        if (typeof(T) == typeof(ImageContainer))
                        {
                            // The Bitmap copy is made because an image from Image.FromStream needs
                            // its stream for its whole life; with the copy, img and the stream can
                            // be released here.
                            using (Image img = Image.FromStream(response.Content.ReadAsStream()))
                            {
                                Bitmap bitmap = new Bitmap(img);
                                // Convert.ChangeType returns the object unchanged because its type
                                // already equals T; this is how a concrete object is cast to the
                                // generic T.
                                return (T)Convert.ChangeType(new ImageContainer(bitmap), typeof(T));
                            }
                        }
                        else if (typeof(T) == typeof(BytesContainer))
                        {
                            // The whole reply body is copied into memory before it is wrapped in a
                            // BytesContainer.
                            using (MemoryStream ms = new MemoryStream())
                            {
                                response.Content.ReadAsStream().CopyTo(ms);
                                byte[] bytesData = ms.ToArray();
                                return (T)Convert.ChangeType(new BytesContainer(bytesData), typeof(T));
                            }
                        }
                        else if (typeof(T) == typeof(StringContainer))
                        {
                            // The reader works out the text encoding from the stream and uses
                            // UTF-8 when it finds none; the encoding argument is not applied here.
                            using (StreamReader responseReader = new StreamReader(response.Content.ReadAsStream()))
                            {
                                string responseFromServer = responseReader.ReadToEnd();
                                return (T)Convert.ChangeType(new StringContainer(responseFromServer), typeof(T));
                            }
                        }
                        // The updater receives the whole reply as text, and its return value, not
                        // the original text, is what gets deserialized.
                        if (jsonResultUpdater != null)
                        {
                            using (StreamReader responseReader = new StreamReader(response.Content.ReadAsStream()))
                            {
                                string responseFromServer = responseReader.ReadToEnd();
                                responseFromServer = jsonResultUpdater(responseFromServer);
                                return MercatorApi.Api.JsonConvertDeserializeObject<T>(responseFromServer);
                            }
                        }
                        else
                        {
                            // Without an updater the reply is deserialized from the stream as it
                            // is read, decoded with the given encoding or UTF-8.
                            using (var responseReader = new StreamReader(response.Content.ReadAsStream(), encoding ?? Encoding.UTF8))
                            {
                                using (var jsonReader = new JsonTextReader(responseReader))
                                {
                                    var serializer = new JsonSerializer();
                                    return serializer.Deserialize<T>(jsonReader);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including status errors, timeouts, header errors and JSON errors,
                // ends here. Callers must check error, because default(T) such as 0 or null can
                // look like a real result.
                error = ex.Message;
                return default(T);
            }
            finally
            {
                // Content built by this method is always disposed, whatever the outcome; prepared
                // content is left for its owner to dispose.
                if (httpContentCreateHere)
                    content?.Dispose();
            }
        }

        // Asynchronous GET request
        public async Task<(T Result, string Error)> GetDataAsync<T>()
        {
            // Passes no body, so only the reply is parsed into T.
            method = HttpMethod.Get;
            return await SendDataAsync<T>(null, null, null, null);
        }

        // Asynchronous GET request with JSON result transformation
        public async Task<(T Result, string Error)> GetDataAsync<T>(ValreZoClass.JsonResultUpdater jsonResultUpdater)
        {
            method = HttpMethod.Get;
            return await SendDataAsync<T>(null, null, null, null, jsonResultUpdater);
        }

        // Asynchronous POST request with prepared HttpContent
        public async Task<(T Result, string Error)> PostDataAsync<T>(HttpContent content)
        {
            // The caller keeps ownership of content; SendDataAsync does not dispose prepared
            // content.
            method = HttpMethod.Post;
            return await SendDataAsync<T>(null, Encoding.UTF8, null, content);
        }

        // Asynchronous POST request with string data (UTF-8 encoding)
        public async Task<(T Result, string Error)> PostDataAsync<T>(string data)
        {
            method = HttpMethod.Post;
            return await SendDataAsync<T>(data, Encoding.UTF8, null, null);
        }

        // Asynchronous POST request with string data and custom encoding
        public async Task<(T Result, string Error)> PostDataAsync<T>(string data, Encoding encoding)
        {
            method = HttpMethod.Post;
            return await SendDataAsync<T>(data, encoding, null, null);
        }

        // Asynchronous POST request with string data and JSON result transformation
        public async Task<(T Result, string Error)> PostDataAsync<T>(string data, ValreZoClass.JsonResultUpdater jsonResultUpdater)
        {
            method = HttpMethod.Post;
            return await SendDataAsync<T>(data, Encoding.UTF8, null, null, jsonResultUpdater);
        }

        // Asynchronous POST request with binary data
        public async Task<(T Result, string Error)> PostDataAsync<T>(byte[] data)
        {
            method = HttpMethod.Post;
            // As with the synchronous byte overload, the reply is decoded as UTF-8.
            return await SendDataAsync<T>(null, null, data, null);
        }

        // Asynchronous DELETE request
        public async Task<(T Result, string Error)> DeleteDataAsync<T>()
        {
            method = HttpMethod.Delete;
            return await SendDataAsync<T>(null, null, null, null);
        }

        // Asynchronous DELETE request with string data (UTF-8 encoding)
        public async Task<(T Result, string Error)> DeleteDataAsync<T>(string data)
        {
            method = HttpMethod.Delete;
            // DELETE can carry a body here; it is built the same way as a POST body.
            return await SendDataAsync<T>(data, Encoding.UTF8, null, null);
        }

        // Asynchronous DELETE request with string data and custom encoding
        public async Task<(T Result, string Error)> DeleteDataAsync<T>(string data, Encoding encoding)
        {
            method = HttpMethod.Delete;
            return await SendDataAsync<T>(data, encoding, null, null);
        }

        // Core method for asynchronous HTTP operations. Handles content creation, request sending, and response parsing
        private async Task<(T Result, string Error)> SendDataAsync<T>(string data, Encoding encoding, byte[] bytes, HttpContent alreadyPreparedContent, ValreZoClass.JsonResultUpdater jsonResultUpdater = null)
        {
            // Builds the content with the same branch order and ownership rule as SendData.
            bool httpContentCreateHere = true;
            HttpContent content;
            if (alreadyPreparedContent != null)
            {
                content = alreadyPreparedContent;
                httpContentCreateHere = false;
            }
            else if (bytes != null && ContentType != null)
            {
                content = new ByteArrayContent(bytes);
                content.Headers.Add("Content-Type", ContentType);
            }
            else if (bytes != null) content = new ByteArrayContent(bytes);
            else if (data == null) content = null;
            else if (ContentType == null && encoding == null) content = new StringContent(data);
            else if (ContentType == null) content = new StringContent(data, encoding);
            else content = new StringContent(data, encoding ?? Encoding.UTF8, ContentType);

            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(method, url))
                {
                    if (content != null)
                        request.Content = content;
                    Headers.AddHeadersToRequest(request);
                    // The request is awaited without a cancellation token, so only Timeout can end
                    // a hung call.
                    using (HttpResponseMessage response = await SendAsync(request))
                    {
                        if (!response.IsSuccessStatusCode && response.Content != null)
                        {
                            using (var errorStreamReader = new StreamReader(await response.Content.ReadAsStreamAsync()))
                            {
                                // The error body stays local and ends up inside the exception
                                // message, which the catch returns as the tuple's Error.
                                string error = await errorStreamReader.ReadToEndAsync();
                                throw new ApplicationException(
                                    $"StatusCode = {(int)response.StatusCode} : {response.ReasonPhrase}{(!String.IsNullOrEmpty(error) ? "\r\n" + error : "")}");
                            }
                        }

                        response.EnsureSuccessStatusCode();

                        if (typeof(T) == typeof(ImageContainer))
                        {
                            using (Image img = Image.FromStream(await response.Content.ReadAsStreamAsync()))
                            {
                                Bitmap bitmap = new Bitmap(img);
                                return ((T)Convert.ChangeType(new ImageContainer(bitmap), typeof(T)), null);
                            }
                        }
                        else if (typeof(T) == typeof(BytesContainer))
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                // The whole reply is read as a byte array before it is wrapped in
                                // a BytesContainer.
                                var bytesData = await response.Content.ReadAsByteArrayAsync();
                                return ((T)Convert.ChangeType(new BytesContainer(bytesData), typeof(T)), null);
                            }
                        }
                        else
                        {
                            if (typeof(T) == typeof(StringContainer))
                            {
                                // ReadAsStringAsync decodes with the charset from the reply's
                                // Content-Type, so the encoding argument plays no part here.
                                string responseFromServer = await response.Content.ReadAsStringAsync();
                                return ((T)Convert.ChangeType(new StringContainer(responseFromServer), typeof(T)), null);
                            }
                            else if (jsonResultUpdater != null)
                            {
                                string responseFromServer = await response.Content.ReadAsStringAsync();
                                responseFromServer = jsonResultUpdater(responseFromServer);
                                // The updater's output, not the raw reply, is what gets
                                // deserialized.
                                return (MercatorApi.Api.JsonConvertDeserializeObject<T>(responseFromServer), (string)null);
                            }
                            else
                            {
                                using (var responseReader = new StreamReader(await response.Content.ReadAsStreamAsync(), encoding ?? Encoding.UTF8))
                                {
                                    using (var jsonReader = new JsonTextReader(responseReader))
                                    {
                                        var serializer = new JsonSerializer();
                                        return (serializer.Deserialize<T>(jsonReader), null);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes the Error element, paired with default(T), so success is
                // signalled only by a null Error.
                return (default(T), ex.Message);
            }
            finally
            {
                // Content created by this method is disposed after the reply is handled; prepared
                // content is not.
                if (httpContentCreateHere)
                    content?.Dispose();
            }
        }

        #region Progress Tracking and Event Simulation

        // Asynchronously downloads binary data and raises DownloadDataCompleted event
        public async Task DownloadDataAsync(string url)
        {
            // The string must be an absolute URI; a relative string throws here, outside the other
            // overload's try, so the exception reaches the caller instead of the event.
            await DownloadDataAsync(new Uri(url));
        }

        // Asynchronously downloads binary data from URI and raises DownloadDataCompleted event
        public async Task DownloadDataAsync(Uri uri)
        {
            try
            {
                // GetAsync buffers the whole reply and uses DefaultRequestHeaders, but not the
                // Headers collection, the url field or the method field.
                using (HttpResponseMessage response = await GetAsync(uri))
                {
                    response.EnsureSuccessStatusCode();
                    using (MemoryStream ms = new MemoryStream())
                    {
                        var bytes = await response.Content.ReadAsByteArrayAsync();
                        // Results are delivered only through the event, so with no subscriber the
                        // downloaded bytes are dropped.
                        DownloadDataCompleted?.Invoke(this, new DownloadDataCompletedEventArgs(bytes, null));
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are reported through the same event with a null Result, so handlers
                // must check Error before using the bytes.
                DownloadDataCompleted?.Invoke(this, new DownloadDataCompletedEventArgs(null, ex));
            }
        }

        // Event raised when DownloadDataAsync operation completes
        public event DownloadDataCompletedEventHandler DownloadDataCompleted;

        // Indicates whether an async download operation is currently in progress
        public bool IsBusy => cancellationTokenSource != null;

        // Cancels any ongoing async download operation
        public void CancelAsync()
        {
            // Only DownloadFileAsync uses this source, so other requests are not affected; with no
            // download running the call does nothing.
            cancellationTokenSource?.Cancel();
        }

        // Asynchronously downloads a file to the specified filename with progress tracking
        public async Task DownloadFileAsync(string url, string fileName)
        {
            // As with DownloadDataAsync, a relative string throws before any event can be raised.
            await DownloadFileAsync(new Uri(url), fileName);
        }

        // Asynchronously downloads a file from URI to the specified filename with progress tracking and completion events
        public async Task DownloadFileAsync(Uri uri, string fileName)
        {
            // Makes sure DownloadFileCompleted fires exactly once: the catch raises it with the
            // error, and finally raises it otherwise.
            bool downloadFileCompletedRaised = false;
            // A new source is created on every call and replaces any existing one; IsBusy reads
            // true from here until finally clears it.
            cancellationTokenSource = new CancellationTokenSource();
            try
            {
                // ResponseHeadersRead returns as soon as the headers arrive, so the body is
                // streamed chunk by chunk, and the token can cancel the wait for headers.
                using (HttpResponseMessage response = await GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationTokenSource.Token))
                {
                    response.EnsureSuccessStatusCode();

                    using (Stream responseStream = await response.Content.ReadAsStreamAsync())
                    {
                        // A missing Content-Length becomes -1 and is rejected, which also keeps
                        // the progress percentage from dividing by zero.
                        long totalBytes = response.Content.Headers.ContentLength ?? -1;
                        if (!(totalBytes > 0)) throw new ApplicationException("Content length not readable!");
                        long totalBytesRead = 0;
                        // FileMode.Create overwrites an existing file; the file's buffer size is
                        // set to the full content length (at most int's range), and a cancelled
                        // download leaves the bytes written so far in the file.
                        using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None,
                            (int)Math.Min(totalBytes, int.MaxValue), true))
                        {
                            while (true)
                            {
                                // Cancellation is checked only between chunks; breaking out here
                                // ends normally, so finally reports Cancelled as true with no
                                // error.
                                if (cancellationTokenSource.IsCancellationRequested)
                                {
                                    break;
                                }

                                // Data is read in chunks of at most 1024 bytes, and progress is
                                // reported once per chunk.
                                byte[] buffer = new byte[1024];

                                // This read takes no token, so a cancel request takes effect only
                                // after the current read returns.
                                int read = await responseStream.ReadAsync(buffer, 0, buffer.Length);
                                // A read of zero bytes marks the end of the stream, which ends a
                                // complete download.
                                if (read == 0)
                                {
                                    break;
                                }

                                await fs.WriteAsync(buffer, 0, read);
                                totalBytesRead += read;
                                // For example, 512 bytes read out of 2048 reports 25.
                                DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs(totalBytesRead, totalBytes));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including an OperationCanceledException thrown while waiting for
                // headers, are reported with Cancelled false and the exception attached.
                DownloadFileCompleted?.Invoke(this, new DownloadFileCompletedEventArgs(false, ex));
                downloadFileCompletedRaised = true;
            }
            finally
            {
                // The cancellation state is read before the source is disposed and cleared, so
                // IsBusy is already false when the completion event fires.
                bool cancelled = false;
                if (cancellationTokenSource != null)
                {
                    cancelled = cancellationTokenSource.IsCancellationRequested;
                    cancellationTokenSource.Dispose();
                    cancellationTokenSource = null;
                }
                if (!downloadFileCompletedRaised)
                    DownloadFileCompleted?.Invoke(this, new DownloadFileCompletedEventArgs(cancelled, null));
            }
        }

        // Event raised to report download progress during async file downloads
        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        // Event raised when DownloadFileAsync operation completes
        internal event DownloadFileCompletedEventHandler DownloadFileCompleted;

        // Synchronously downloads a file from URI to the specified filename
        public void DownloadFile(Uri uri, string fileName)
        {
            // Blocking download with no progress or cancellation; exceptions reach the caller, and
            // the Headers collection is not applied.
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, uri))
            using (HttpResponseMessage response = Send(request))
            {
                // The status is checked before the FileStream opens, so a failed request creates
                // or overwrites no file.
                response.EnsureSuccessStatusCode();

                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    response.Content.ReadAsStream().CopyTo(fs);
            }
        }

        #endregion
        #region Supporting Classes and Delegates

        // Dictionary-based collection for HTTP headers with custom Add method
        public class HeadersCollection : Dictionary<string, string>
        {
            // Custom Add method that supports "Key: Value" string format
            public void Add(string header)
            {
                // Splits at the first colon only, so "Authorization: Bearer a:b" gives key
                // "Authorization" and value "Bearer a:b". Only the space next to the colon is
                // trimmed, and a key that is already present makes Dictionary.Add throw.
                if (!header.Contains(":"))
                    throw new ApplicationException("Header should contain : when passed as 1 string only!");

                int indexOf = header.IndexOf(':');
                string key = header.Substring(0, indexOf);
                string value = header.Substring(indexOf + 1);

                base.Add(key.TrimEnd(), value.TrimStart());
            }

            // Adds headers to HTTP request message with special handling for Authorization and Content-Disposition headers
            internal void AddHeadersToRequest(HttpRequestMessage request)
            {
                // Keys are matched with ordinal, case-sensitive comparison, so "authorization"
                // gets none of the special handling below.
                foreach (KeyValuePair<string, string> kvp in this)
                {
                    // A value starting with "key=" skips the parser that Headers.Add would apply
                    // to Authorization. Content-Disposition goes to the content headers, because
                    // request headers refuse it. Headers.Add throws on other content headers and
                    // on malformed values, and in SendData that exception becomes the error
                    // string.
                    if (kvp.Key == "Authorization" && kvp.Value.StartsWith("key="))
                        request.Headers.TryAddWithoutValidation(kvp.Key, kvp.Value);
                    else if (kvp.Key == "Content-Disposition")
                        request.Content?.Headers.Add(kvp.Key, kvp.Value);
                    else
                        request.Headers.Add(kvp.Key, kvp.Value);
                }
            }
        }

        // Event arguments for download data completion events
        public class DownloadDataCompletedEventArgs : EventArgs
        {
            // Downloaded data as byte array
            public byte[] Result { get; private set; }

            // Exception that occurred during download, if any
            public Exception Error { get; private set; }

            internal DownloadDataCompletedEventArgs(byte[] bytes, Exception exception)
            {
                // Result and Error are never both set, because each call site passes one of them
                // as null.
                Result = bytes;
                Error = exception;
            }
        }

        // Event arguments for download progress change events
        public class DownloadProgressChangedEventArgs : EventArgs
        {
            // Download progress as percentage
            public int ProgressPercentage { get; private set; }

            internal DownloadProgressChangedEventArgs(long totalBytesRead, long totalBytes)
            {
                // Decimal division keeps the fraction before rounding, and Math.Round on a decimal
                // rounds halves to even: 333 of 1000 gives 33, and 125 of 1000 (12.5) gives 12.
                ProgressPercentage =
                    Convert.ToInt32(
                        Math.Round(
                            100 * Convert.ToDecimal(totalBytesRead) / Convert.ToDecimal(totalBytes), 0));
            }
        }

        // Event arguments for download file completion events
        internal class DownloadFileCompletedEventArgs : EventArgs
        {
            // Indicates whether the download was cancelled
            internal bool Cancelled { get; private set; }

            // Exception that occurred during download, if any
            internal Exception Error { get; private set; }

            internal DownloadFileCompletedEventArgs(bool cancelled, Exception exception)
            {
                // Cancelled is true only when cancellation ended the copy loop; a cancel that
                // surfaces as an exception arrives with Cancelled false and Error set.
                Cancelled = cancelled;
                Error = exception;
            }
        }

        // Delegate for download data completed event handlers
        public delegate void DownloadDataCompletedEventHandler(object sender, DownloadDataCompletedEventArgs e);

        // Delegate for download progress changed event handlers
        public delegate void DownloadProgressChangedEventHandler(object sender, DownloadProgressChangedEventArgs e);

        // Delegate for download file completed event handlers
        internal delegate void DownloadFileCompletedEventHandler(object sender, DownloadFileCompletedEventArgs e);

        #endregion
    }
}
