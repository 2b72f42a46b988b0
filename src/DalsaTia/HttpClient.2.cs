/*
 * Wraps the framework HTTP client so a caller sets a URL, a method, a content type and extra
 * headers on the instance, then calls one of many Get/Post/Put/Patch/Delete wrappers. Each wrapper
 * feeds one of two shared helpers, one blocking and one async. Each wrapper writes the verb into
 * _Method just before the helper reads it along with _Url, ContentType and the Headers collection,
 * so these values persist on the instance between calls. The helpers build the body from whichever
 * input was given, send it, turn a failed status into error text, and map the response to T as raw
 * bytes, raw text or JSON. Failures inside the helpers are caught and come back through an out
 * parameter or the second tuple item, with default(T) as the answer. Separate download members
 * fetch a URL into bytes or a file and report through events, with progress and cancellation only
 * for the async file download.
 */
namespace DalsaTia {

    public partial class HttpClient : System.Net.Http.HttpClient {

        /// <summary>
        /// Media type used for request bodies, kept without any ';' parameters by the ContentType
        /// setter; null lets StringContent pick its own default.
        /// </summary>
        string _contentType;
        /// <summary>
        /// Backing value for Accept, stored without any ';' parameters.
        /// </summary>
        string contentTypity;
        /// <summary>
        /// Non-null only while DownloadFileAsync runs; IsBusy and CancelAsync read it.
        /// </summary>
        System.Threading.CancellationTokenSource _cancellationTokenSource;

        #region [ - - - 3 C T O R S - - - ]

        /// <summary>
        /// Starts with an empty Headers collection and GET, so GetData-style calls and the Method
        /// getter work before anything else is set.
        /// </summary>
        public HttpClient() {
            _Headers = new HeadersCollection();
            _Method = System.Net.Http.HttpMethod.Get;
        }

        /// <summary>
        /// Same defaults as the parameterless constructor, but the base client sends through the
        /// given handler, so its settings apply to every request from this instance.
        /// </summary>
        public HttpClient(System.Net.Http.HttpClientHandler handler) : base(handler) {
            _Headers = new HeadersCollection();
            _Method = System.Net.Http.HttpMethod.Get;
        }
        #endregion CTORS

        #region [ - - - P U B L I C   P R O P E R T I E S - - - ]
        /// <summary>
        /// Only the media type is kept: "application/json; charset=utf-8" is stored as
        /// "application/json", and the charset sent comes from the encoding handed to the request
        /// helper instead. The ?? false guard lets null pass through unchanged.
        /// </summary>
        public string ContentType {    // form-post CACHED CONSTRUCTION
            get { return _contentType; }
            set {
                _contentType = value;
                if (_contentType?.Contains(";") ?? false)
                    _contentType = _contentType.Split(';')[0];
            }
        }

        /// <summary>
        /// A non-null, non-empty value replaces whatever Accept entries DefaultRequestHeaders held;
        /// a null or empty value is stored but leaves the default headers as they were.
        /// </summary>
        public string Accept {
            get { return contentTypity; }
            set {
                contentTypity = value;
                if (!string.IsNullOrEmpty(value)) {

                    if (contentTypity.Contains(";")) // "text/html;charset=UTF-8"     we take only the first part, without the speciphic existing charset defintition.
                        contentTypity = contentTypity.Split(';')[0];

                    // Clearing first leaves the header with one value instead of growing with each
                    // assignment.
                    if (System.Linq.Enumerable.Any(DefaultRequestHeaders.Accept))
                        DefaultRequestHeaders.Accept.Clear();

                    // MediaTypeWithQualityHeaderValue parses the text and throws FormatException
                    // for a value that is not a valid media type.
                    DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(contentTypity));
                }
            }
        }

        /// <summary>
        /// Remove before Add keeps a single User-Agent entry on the default headers, since Add
        /// appends rather than replaces.
        /// </summary>
        public string UserAgent {
            get => _UserAgent;
            set {
                _UserAgent = value;
                DefaultRequestHeaders.Remove("User-Agent");
                DefaultRequestHeaders.Add("User-Agent", value);
            }
        } string _UserAgent;

        /// <summary>
        /// Extra headers copied onto every request the shared helpers build; entries persist across
        /// calls until removed from the collection.
        /// </summary>
        public HeadersCollection Headers {
            get => _Headers;
        } readonly HeadersCollection _Headers;

        /// <summary>
        /// Milliseconds, converted to and from the base TimeSpan: setting 30000 gives a 30 second
        /// timeout.
        /// </summary>
        public int Timeout {
            get => System.Convert.ToInt32(base.Timeout.TotalMilliseconds);
            set => base.Timeout = new System.TimeSpan(0, 0, 0, 0, value);
        }

        /// <summary>
        /// Reads back in upper case, e.g. "GET"; the setter accepts the five verbs in any letter
        /// case and throws ApplicationException for other text.
        /// </summary>
        public string Method {
            get => _Method.ToString().ToUpper();
            set {
                if (value.Equals("GET", System.StringComparison.InvariantCultureIgnoreCase))
                    _Method = System.Net.Http.HttpMethod.Get;
                else if (value.Equals("POST", System.StringComparison.InvariantCultureIgnoreCase))
                    _Method = System.Net.Http.HttpMethod.Post;
                else if (value.Equals("PUT", System.StringComparison.InvariantCultureIgnoreCase))
                    _Method = System.Net.Http.HttpMethod.Put;
                else if (value.Equals("PATCH", System.StringComparison.InvariantCultureIgnoreCase))
                    _Method = System.Net.Http.HttpMethod.Patch;
                else if (value.Equals("DELETE", System.StringComparison.InvariantCultureIgnoreCase))
                    _Method = System.Net.Http.HttpMethod.Delete;
                else throw new System.ApplicationException("Method \"" + (value ?? "null") + "\" is invalid!");
            }
        } internal System.Net.Http.HttpMethod _Method;

        /// <summary>
        /// Stored as given; no parsing happens until a request message is built or RequestUri is
        /// read. Create and the helpers use the _Url field directly.
        /// </summary>
        public string Url {    // CACHED property.
            get => _Url;
            set => _Url = value;
        } internal string _Url;

        /// <summary>
        /// Parses a new Uri on every read and returns null for a null or empty Url; a string that
        /// is not an absolute URI makes the Uri constructor throw.
        /// </summary>
        public System.Uri RequestUri {
            get => !string.IsNullOrEmpty(_Url) ? new System.Uri(_Url) : null;
        }
        #endregion
        #region [ - - - B U I L T   I N   N U G E T   E X T E N S I O N - - - ]
        /// <summary>
        /// Sets _Url in the object initializer, leaving the constructor's GET default and empty
        /// Headers.
        /// </summary>
        public static HttpClient Create(string url) {
            return new HttpClient { _Url = url };
        }

        /// <summary>
        /// Same as the single-argument overload but built through the constructor of this class
        /// that takes the certificate.
        /// </summary>
        public static HttpClient Create(string url, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate) {
            return new HttpClient(certificate) { _Url = url };
        }
        #endregion

        #region [ - - - P O S T   F O R M   E N C O D E D   D A T A - - - ]
        /// <summary>
        /// Encodes the dictionary as application/x-www-form-urlencoded content and POSTs it. The
        /// helper treats it as prepared content and leaves disposal to this using block. encoding
        /// only decodes the JSON response, not the form.
        /// </summary>
        public T PostFormUrlEncoded<T>(System.Collections.Generic.Dictionary<string, string> data, System.Text.Encoding encoding, out string error, ValreZo.ValreZoClass.JsonResultUpdater jsonResultUpdater = null) {
            _Method = System.Net.Http.HttpMethod.Post;
            using (System.Net.Http.HttpContent content = new System.Net.Http.FormUrlEncodedContent(data)) {
                return packPostPutDeleteGetOrUploadResult<T>(null, encoding, null, content, out error, jsonResultUpdater);
            }
        }

        /// <summary>
        /// Async form of PostFormUrlEncoded; the using block keeps the form content alive until the
        /// awaited helper finishes, then disposes it.
        /// </summary>
        public async System.Threading.Tasks.Task<(T answer, string error)> PostFormUrlEncodedAsync<T>(System.Collections.Generic.Dictionary<string, string> data, System.Text.Encoding encoding, ValreZo.ValreZoClass.JsonResultUpdater jsonResultUpdater = null) {
            _Method = System.Net.Http.HttpMethod.Post;
            using (System.Net.Http.HttpContent content = new System.Net.Http.FormUrlEncodedContent(data)) {
                return await packPostPutDeleteGetOrUploadResultAsync<T>(null, encoding, null, content, jsonResultUpdater);
            }
        }
        #endregion

        #region [ - - - G E T - - - ]
        /// <summary>
        /// GET with no body; a failure leaves its message in error and returns default(T).
        /// </summary>
        public T GetData<T>(out string error) {
            _Method = System.Net.Http.HttpMethod.Get;
            return packPostPutDeleteGetOrUploadResult<T>(null, null, null, null, out error, null);
        }

        /// <summary>
        /// jsonResultUpdater receives the raw response text, and its return value is what gets
        /// deserialized into T.
        /// </summary>
        public T GetData<T>(ValreZo.ValreZoClass.JsonResultUpdater jsonResultUpdater, out string error) {
            _Method = System.Net.Http.HttpMethod.Get;
            return packPostPutDeleteGetOrUploadResult<T>(null, null, null, null, out error, jsonResultUpdater);
        }

        /// <summary>
        /// Async GET with no body; the error, if any, is the second tuple item.
        /// </summary>
        public async System.Threading.Tasks.Task<(T answer, string error)> GetDataAsync<T>() {
            _Method = System.Net.Http.HttpMethod.Get;
            return await packPostPutDeleteGetOrUploadResultAsync<T>(null, null, null, null, null);
        }

        public async System.Threading.Tasks.Task<(T answer, string error)> GetDataAsync<T>(ValreZo.ValreZoClass.JsonResultUpdater jsonResultUpdater) {
            _Method = System.Net.Http.HttpMethod.Get;
            return await packPostPutDeleteGetOrUploadResultAsync<T>(null, null, null, null, jsonResultUpdater);
        }
        #endregion

        #region [ - - - P O S T   D A T A - - - ]
        /// <summary>
        /// Sends the string as a UTF-8 body; with ContentType null the body gets StringContent's
        /// default text/plain media type.
        /// </summary>
        public T PostData<T>(string data, out string error) {
            _Method = System.Net.Http.HttpMethod.Post;
            return packPostPutDeleteGetOrUploadResult<T>(data, System.Text.Encoding.UTF8, null, null, out error, null);
        }

        /// <summary>
        /// encoding both encodes the body and, on the final JSON path, decodes the response.
        /// </summary>
        public T PostData<T>(string data, System.Text.Encoding encoding, out string error) {
            _Method = System.Net.Http.HttpMethod.Post;
            return packPostPutDeleteGetOrUploadResult<T>(data, encoding, null, null, out error, null);
        }

        public T PostData<T>(string data, ValreZo.ValreZoClass.JsonResultUpdater jsonResultUpdater, out string error) {
            _Method = System.Net.Http.HttpMethod.Post;
            return packPostPutDeleteGetOrUploadResult<T>(data, System.Text.Encoding.UTF8, null, null, out error, jsonResultUpdater);
        }

        /// <summary>
        /// Raw bytes; a ContentType set on the instance becomes the body's Content-Type header,
        /// otherwise no Content-Type is added.
        /// </summary>
        public T PostData<T>(byte[] data, out string error) {
            _Method = System.Net.Http.HttpMethod.Post;
            return packPostPutDeleteGetOrUploadResult<T>(null, null, data, null, out error, null);
        }
        #endregion
#region [ - - - D E L E T E - - - ]
        /// <summary>
        /// DELETE with no body.
        /// </summary>
        public T DeleteData<T>(out string error) {
            _Method = System.Net.Http.HttpMethod.Delete;
            return packPostPutDeleteGetOrUploadResult<T>(null, null, null, null, out error, null);
        }
        #endregion

        #region [ - - - P U T - - - ]
        /// <summary>
        /// PUT with a UTF-8 string body; PuData below is the overload that takes an encoding.
        /// </summary>
        public T PutData<T>(string data, out string error) {
            _Method = System.Net.Http.HttpMethod.Put;
            return packPostPutDeleteGetOrUploadResult<T>(data, System.Text.Encoding.UTF8, null, null, out error, null);
        }

        public T PuData<T>(string data, System.Text.Encoding encoding, out string error) {
            _Method = System.Net.Http.HttpMethod.Put;
            return packPostPutDeleteGetOrUploadResult<T>(data, encoding, null, null, out error, null);
        }

        #endregion

        #region [ - - - P A T C H - - - ]
        /// <summary>
        /// Defaults to UTF-8 and forwards to the encoding overload.
        /// </summary>
        public T PostPatchData<T>(ValreZo.ValreZoClass.PostPachEnum postPatch, string data, out string error) {
            return PostPatchData<T>(postPatch, data, System.Text.Encoding.UTF8, out error);
        }

        public T PostPatchData<T>(ValreZo.ValreZoClass.PostPachEnum postPatch, string data, System.Text.Encoding encoding, out string error) {
            // The verb comes from ValreZo.ValreZoClass.ToHttpMethod applied to postPatch, stored
            // on the instance for the helper to read.
            _Method = ValreZo.ValreZoClass.ToHttpMethod(postPatch);
            return packPostPutDeleteGetOrUploadResult<T>(data, encoding, null, null, out error, null);
        }

        public T PostPatchData<T>(ValreZo.ValreZoClass.PostPachEnum postPatch, byte[] dataBytes, out string error) {
            _Method = ValreZo.ValreZoClass.ToHttpMethod(postPatch);
            return packPostPutDeleteGetOrUploadResult<T>(null, null, dataBytes, null, out error, null);
        }
        #endregion

#region [ - - - P R I V A T E - - - ]
        /// <summary>
        /// Blocking core of every synchronous wrapper: builds the body, sends _Method to _Url with
        /// the Headers entries, and converts the response into T. When more than one input is set,
        /// prepared content wins over bytes and bytes over data; with none set the request has no
        /// body.
        /// </summary>
        T packPostPutDeleteGetOrUploadResult<T>(string data, System.Text.Encoding encoding, byte[] bytes, System.Net.Http.HttpContent alreadyPreparedContent, out string error, ValreZo.ValreZoClass.JsonResultUpdater jsonResultUpdater = null) {
            error = null;
            // dispose records whether this method owns the content; the finally block disposes
            // only content built here.
            bool dispose = true;

            System.Net.Http.HttpContent content;

            // Example: data "{}", encoding UTF-8 and ContentType "application/json" fall through
            // to the last branch, giving StringContent sent as application/json; charset=utf-8.
            if (alreadyPreparedContent != null) {
                content = alreadyPreparedContent;
                dispose = false; // no disposing when it is provided from outside.

            } else if (bytes != null && ContentType != null) {
                content = new System.Net.Http.ByteArrayContent(bytes);
                // Content-Type belongs to the content headers, so it is added to content.Headers
                // rather than to the request headers.
                content.Headers.Add("Content-Type", ContentType);

            } else if (bytes != null) content = new System.Net.Http.ByteArrayContent(bytes);
            else if (data == null) content = null;
            else if (ContentType == null && encoding == null) content = new System.Net.Http.StringContent(data);
            else if (ContentType == null) content = new System.Net.Http.StringContent(data, encoding);
            else content = new System.Net.Http.StringContent(data, encoding ?? System.Text.Encoding.UTF8, ContentType);
            try {
                using (System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage(_Method, _Url)) {
                    if (content != null) request.Content = content;
                    // Headers are copied after the content is attached, because the
                    // Content-Disposition entry goes onto request.Content and would be skipped if
                    // Content were still null.
                    _Headers.AddToRequestMessage(request);                    
                    // Send blocks until the response arrives; its default completion option
                    // buffers the body, so the ReadAsStream calls below read from memory.
                    using (var response = Send(request)) {
                        // A failed status with a body becomes an ApplicationException such as
                        // "StatusCode = 404 : Not Found" followed by a line break and the body
                        // text; the catch below turns that message into error.
                        if (!response.IsSuccessStatusCode && response.Content != null) {
                            using (System.IO.StreamReader reader = new System.IO.StreamReader(response.Content.ReadAsStream())) {
                                error = reader.ReadToEnd();
                                throw new System.ApplicationException($"StatusCode = {(int)response.StatusCode} : {response.ReasonPhrase}" + (!string.IsNullOrEmpty(error) ? "\r\n" + error : ""));
                            }
                        }
                        // Covers a failed status whose Content is null, which the block above
                        // skips; the HttpRequestException it throws is caught below as well.
                        response.EnsureSuccessStatusCode();
                        
                        // Choosing BytesContainer as T returns the body unparsed; ChangeType and
                        // the cast carry the container out as the generic T.
                        if (typeof(T) == typeof(ValreZo.BytesContainer)) {
                            using (System.IO.MemoryStream ms = new System.IO.MemoryStream()) {
                                response.Content.ReadAsStream().CopyTo(ms);
                                byte[] bytes2Return = ms.ToArray();
                                return (T)System.Convert.ChangeType(new ValreZo.BytesContainer(bytes2Return), typeof(T));
                            }
                        }
                        // StringContainer returns the body text as StreamReader reads it,
                        // defaulting to UTF-8 and honouring a byte order mark.
                        if (typeof(T) == typeof(ValreZo.StringContainer)) {
                            using (System.IO.StreamReader reader = new System.IO.StreamReader(response.Content.ReadAsStream())) {
                                string content2Return = reader.ReadToEnd();
                                return (T)System.Convert.ChangeType(new ValreZo.StringContainer(content2Return), typeof(T));
                            }
                        }
                        
                        // The updater gets the whole body and may rewrite it before
                        // TorlevikApi.Api.JsonConvertDeserializeObject maps it to T; this path
                        // does not use encoding.
                        if (jsonResultUpdater != null) {
                            using (System.IO.StreamReader reader = new System.IO.StreamReader(response.Content.ReadAsStream())) {
                                string jsonCoded = reader.ReadToEnd();
                                jsonCoded = jsonResultUpdater(jsonCoded);
                                return TorlevikApi.Api.JsonConvertDeserializeObject<T>(jsonCoded);
                            }
                        }

                        // Default path: Newtonsoft streams JSON straight into T, decoding with the
                        // caller's encoding or UTF-8 when none was given.
                        using (System.IO.StreamReader streamReader = new System.IO.StreamReader(response.Content.ReadAsStream(), encoding ?? System.Text.Encoding.UTF8)) {
                            using (Newtonsoft.Json.JsonTextReader jsonTextReader = new Newtonsoft.Json.JsonTextReader(streamReader)) {
                                Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                                return serializer.Deserialize<T>(jsonTextReader);
                            }
                        }
                    }
                }

            } catch (System.Exception cwf) {
                // Every failure ends here, including the status exception and JSON errors: error
                // gets the exception message, replacing any body text stored above, and the caller
                // receives default(T).
                error = cwf.Message;
                return default(T);
            } finally { if (dispose && content != null) content.Dispose(); }
        }

        /// <summary>
        /// Async twin of the blocking helper, with the same body selection and result mapping, but
        /// it returns the error as the second tuple item, null on success.
        /// </summary>
        async System.Threading.Tasks.Task<(T answer, string error)> packPostPutDeleteGetOrUploadResultAsync<T>(string data, System.Text.Encoding encoding, byte[] bytes, System.Net.Http.HttpContent alreadyPreparedContent, ValreZo.ValreZoClass.JsonResultUpdater jsonResultUpdater = null) {

            bool dispose = true;

            System.Net.Http.HttpContent content;

            if (alreadyPreparedContent != null) {
                content = alreadyPreparedContent;
                dispose = false; // no disposing when it is provided from outside.

            } else if (bytes != null && ContentType != null) {
                content = new System.Net.Http.ByteArrayContent(bytes);
                content.Headers.Add("Content-Type", ContentType);

            } else if (bytes != null)
                content = new System.Net.Http.ByteArrayContent(bytes);
            else if (data == null)
                content = null;
            else if (ContentType == null && encoding == null)
                content = new System.Net.Http.StringContent(data);
            else if (ContentType == null)
                content = new System.Net.Http.StringContent(data, encoding);
            else content = new System.Net.Http.StringContent(data, encoding ?? System.Text.Encoding.UTF8, ContentType);

            try {
                using (System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage(_Method, _Url)) {
                    if (content != null) request.Content = content;
                    _Headers.AddToRequestMessage(request);                    

                    // SendAsync uses the same default completion option, so the body is buffered
                    // before the reads below.
                    using (var response = await SendAsync(request)) {

                        if (!response.IsSuccessStatusCode && response.Content != null) {
                            using (System.IO.StreamReader r = new System.IO.StreamReader(await response.Content.ReadAsStreamAsync())) {
                                // This local error only builds the exception message; the caller
                                // sees the body text inside the message returned by the catch.
                                string error = await r.ReadToEndAsync();
                                throw new System.ApplicationException($"StatusCode = {(int)response.StatusCode} : {response.ReasonPhrase}" + (!string.IsNullOrEmpty(error) ? "\r\n" + error : ""));
                            }
                        }
                        response.EnsureSuccessStatusCode();

                        if (typeof(T) == typeof(ValreZo.BytesContainer)) {
                            using (System.IO.MemoryStream ms = new System.IO.MemoryStream()) {
                                byte[] bytes2Return = await response.Content.ReadAsByteArrayAsync();
                                return ((T)System.Convert.ChangeType(new ValreZo.BytesContainer(bytes2Return), typeof(T)), null);
                            }
                        }
                        if (typeof(T) == typeof(ValreZo.StringContainer)) {
                            string content2Return = await response.Content.ReadAsStringAsync();
                            return ((T)System.Convert.ChangeType(new ValreZo.StringContainer(content2Return), typeof(T)), null);
                        }
                        
                        if (jsonResultUpdater != null) {
                            string jsonCoded = await response.Content.ReadAsStringAsync();
                            jsonCoded = jsonResultUpdater(jsonCoded);
                            return (TorlevikApi.Api.JsonConvertDeserializeObject<T>(jsonCoded), null);
                        }

                        using (System.IO.StreamReader streamReader = new System.IO.StreamReader(await response.Content.ReadAsStreamAsync(), encoding ?? System.Text.Encoding.UTF8)) {
                            using (Newtonsoft.Json.JsonTextReader jsonTextReader = new Newtonsoft.Json.JsonTextReader(streamReader)) {
                                Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                                T data1 = serializer.Deserialize<T>(jsonTextReader);
                                return (data1, null);
                            }
                        }
                    }
                }

            } catch (System.Exception cwf) {
                // Any failure yields default(T) with the exception message; the finally block
                // still disposes content built here.
                return (default(T), cwf.Message);
            } finally { if (dispose && content != null) content.Dispose(); }
        }
        #endregion

        #region [ - - - A P I   W R A P P E R S   -   A S Y N C - - - ]

        /// <summary>
        /// The cast selects the HttpContent overload, since a bare null would also match the string
        /// and byte[] overloads; the result is a POST with no body.
        /// </summary>
        public async System.Threading.Tasks.Task<(T answer, string error)> PostDataAsync<T>() => await PostDataAsync<T>((System.Net.Http.HttpContent)null);

        /// <summary>
        /// The caller keeps ownership of content, because the helper never disposes prepared
        /// content.
        /// </summary>
        public async System.Threading.Tasks.Task<(T answer, string error)> PostDataAsync<T>(System.Net.Http.HttpContent content) {
            _Method = System.Net.Http.HttpMethod.Post;
            return await packPostPutDeleteGetOrUploadResultAsync<T>(null, System.Text.Encoding.UTF8, null, content, null);
        }

        /// <summary>
        /// POST with a UTF-8 string body.
        /// </summary>
        public async System.Threading.Tasks.Task<(T answer, string error)> PostDataAsync<T>(string data) {
            _Method = System.Net.Http.HttpMethod.Post;
            return await packPostPutDeleteGetOrUploadResultAsync<T>(data, System.Text.Encoding.UTF8, null, null, null);
        }

        /// <summary>
        /// encoding encodes the body and decodes the JSON response.
        /// </summary>
        public async System.Threading.Tasks.Task<(T answer, string error)> PostDataAsync<T>(string data, System.Text.Encoding encoding) {
            _Method = System.Net.Http.HttpMethod.Post;
            return await packPostPutDeleteGetOrUploadResultAsync<T>(data, encoding, null, null, null);
        }

        /// <summary>
        /// The updater rewrites the response text before it is deserialized.
        /// </summary>
        public async System.Threading.Tasks.Task<(T answer, string error)> PostDataAsync<T>(string data, ValreZo.ValreZoClass.JsonResultUpdater jsonResultUpdater) {
            _Method = System.Net.Http.HttpMethod.Post;
            return await packPostPutDeleteGetOrUploadResultAsync<T>(data, System.Text.Encoding.UTF8, null, null, jsonResultUpdater);
        }

        /// <summary>
        /// Raw bytes, labelled with ContentType when that is set.
        /// </summary>
        public async System.Threading.Tasks.Task<(T answer, string error)> PostDataAsync<T>(byte[] dataBytes) {
            _Method = System.Net.Http.HttpMethod.Post;
            return await packPostPutDeleteGetOrUploadResultAsync<T>(null, null, dataBytes, null, null);
        }

        /// <summary>
        /// Verb from ToHttpMethod; content stays owned and disposed by the caller.
        /// </summary>
        public async System.Threading.Tasks.Task<(T answer, string error)> PostPatchDataAsync<T>(ValreZo.ValreZoClass.PostPachEnum method, System.Net.Http.HttpContent content) {
            _Method = ValreZo.ValreZoClass.ToHttpMethod(method);
            return await packPostPutDeleteGetOrUploadResultAsync<T>(null, System.Text.Encoding.UTF8, null, content, null);
        }

        public async System.Threading.Tasks.Task<(T answer, string error)> PostPatchDataAsync<T>(ValreZo.ValreZoClass.PostPachEnum method, string data) {
            _Method = ValreZo.ValreZoClass.ToHttpMethod(method);
            return await packPostPutDeleteGetOrUploadResultAsync<T>(data, System.Text.Encoding.UTF8, null, null, null);
        }

        public async System.Threading.Tasks.Task<(T answer, string error)> PostPatchDataAsync<T>(ValreZo.ValreZoClass.PostPachEnum method, string data, System.Text.Encoding encoding) {
            _Method = ValreZo.ValreZoClass.ToHttpMethod(method);
            return await packPostPutDeleteGetOrUploadResultAsync<T>(data, encoding, null, null, null);
        }

        public async System.Threading.Tasks.Task<(T answer, string error)> PostPatchDataAsync<T>(ValreZo.ValreZoClass.PostPachEnum method, string data, ValreZo.ValreZoClass.JsonResultUpdater jsonResultUpdater) {
            _Method = ValreZo.ValreZoClass.ToHttpMethod(method);
            return await packPostPutDeleteGetOrUploadResultAsync<T>(data, System.Text.Encoding.UTF8, null, null, jsonResultUpdater);
        }

        public async System.Threading.Tasks.Task<(T answer, string error)> PostPatchDataAsync<T>(ValreZo.ValreZoClass.PostPachEnum method, byte[] dataBytes) {
            _Method = ValreZo.ValreZoClass.ToHttpMethod(method);
            return await packPostPutDeleteGetOrUploadResultAsync<T>(null, null, dataBytes, null, null);
        }

        /// <summary>
        /// DELETE with no body.
        /// </summary>
        public async System.Threading.Tasks.Task<(T answer, string error)> DeleteDataAsync<T>() {
            _Method = System.Net.Http.HttpMethod.Delete;
            return await packPostPutDeleteGetOrUploadResultAsync<T>(null, null, null, null, null);
        }

        /// <summary>
        /// DELETE carrying a UTF-8 string body.
        /// </summary>
        public async System.Threading.Tasks.Task<(T answer, string error)> DeleteDataAsync<T>(string data) {
            _Method = System.Net.Http.HttpMethod.Delete;
            return await packPostPutDeleteGetOrUploadResultAsync<T>(data, System.Text.Encoding.UTF8, null, null, null);
        }

        public async System.Threading.Tasks.Task<(T answer, string error)> DeleteDataAsync<T>(string data, System.Text.Encoding encoding) {
            _Method = System.Net.Http.HttpMethod.Delete;
            return await packPostPutDeleteGetOrUploadResultAsync<T>(data, encoding, null, null, null);
        }

        #endregion

        #region [ - - - C L A S S   H E A D E R S   C O L L E C T I O N - - - ]
        /// <summary>
        /// Name-to-value map, so each name holds one value, and a second Add of the same name
        /// throws ArgumentException from Dictionary.
        /// </summary>
        public class HeadersCollection : System.Collections.Generic.Dictionary<string, string> {
            /// <summary>
            /// Splits at the first colon and trims around it: "Accept-Language : en-US" becomes
            /// name "Accept-Language" and value "en-US", while "X-Id: a:b" keeps "a:b" as the
            /// value.
            /// </summary>
            public void Add(string header) {
                if (!header.Contains(":")) throw new System.ApplicationException("Header should contain : when passed as 1 string only!");
                int idx = header.IndexOf(':');
                string name = header.Substring(0, idx);
                string value = header.Substring(idx + 1);

                base.Add(name.TrimEnd(), value.TrimStart());
            }

            /// <summary>
            /// Runs once per request in both helpers, so every entry is sent again on each call.
            /// </summary>
            internal void AddToRequestMessage(System.Net.Http.HttpRequestMessage requestMessage) {
                foreach (System.Collections.Generic.KeyValuePair<string, string> KV in this) {
                    // An Authorization value starting with "key=" is added without validation, so
                    // its format is not checked; other names go through the validating Add.
                    // Content-Disposition goes to the content headers and is dropped when the
                    // request has no body.
                    if (KV.Key == "Authorization" && KV.Value.StartsWith("key="))
                        requestMessage.Headers.TryAddWithoutValidation(KV.Key, KV.Value);
                    else if (KV.Key == "Content-Disposition")
                        requestMessage.Content?.Headers.Add(KV.Key, KV.Value);
                    else
                        requestMessage.Headers.Add(KV.Key, KV.Value);
                }
            }
        }
        #endregion

        #region [ - - - C L A S S   D O W N L O A D   D A T A   M E T H O D   - - - ]

        /// <summary>
        /// Signature of DownloadDataCompleted handlers.
        /// </summary>
        public delegate void DownloadDataCompletedEventHandler(object sender, DownloadDataCompletedEventArgs e);

        /// <summary>
        /// Carries either the downloaded bytes with Error null, or Error with Result null.
        /// </summary>
        public class DownloadDataCompletedEventArgs : System.EventArgs {

            public byte[] Result {
                get;
                private set;
            }

            public System.Exception Error {
                get;
                private set;
            }

            internal DownloadDataCompletedEventArgs(byte[] bytes, System.Exception exception) : base() {
                this.Result = bytes;
                this.Error = exception;
            }
        }

        /// <summary>
        /// Parsing happens inside this async method, so a malformed URL faults the returned task
        /// instead of raising DownloadDataCompleted.
        /// </summary>
        public async System.Threading.Tasks.Task DownloadDataAsync(string url) => await DownloadDataAsync(new System.Uri(url));

        /// <summary>
        /// Buffers the whole response and reports through DownloadDataCompleted rather than a
        /// return value; any exception in the try is raised as that event's Error. It never sets
        /// the cancellation source, so IsBusy and CancelAsync do not apply, and only
        /// DefaultRequestHeaders are sent, not Headers.
        /// </summary>
        public async System.Threading.Tasks.Task DownloadDataAsync(System.Uri uri) {
            try {
                using (var response = await this.GetAsync(uri)) {
                    response.EnsureSuccessStatusCode();
                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
                        byte[] bytes_1 = await response.Content.ReadAsByteArrayAsync();
                        this.DownloadDataCompleted?.Invoke(this, new DownloadDataCompletedEventArgs(bytes_1, null));
                    }
                }
            } catch (System.Exception e) {
                this.DownloadDataCompleted?.Invoke(this, new DownloadDataCompletedEventArgs(null, e));
            }
        }

        public event DownloadDataCompletedEventHandler DownloadDataCompleted;

        /// <summary>
        /// True only between the start of DownloadFileAsync and its finally block.
        /// </summary>
        public bool IsBusy => _cancellationTokenSource != null;

        /// <summary>
        /// Only requests cancellation; DownloadFileAsync notices it while awaiting GetAsync or
        /// before its next chunk read.
        /// </summary>
        public void CancelAsync() => _cancellationTokenSource?.Cancel();
        #endregion

        #region [ - - - C L A S S   D O W N L O A D   F I L E   M E T H O D   - - - ]
        /// <summary>
        /// A malformed URL faults the returned task before any event is raised.
        /// </summary>
        public async System.Threading.Tasks.Task DownloadFileAsync(string url, string fileName) => await DownloadFileAsync(new System.Uri(url), fileName);

        /// <summary>
        /// Streams the body to fileName in 1024-byte chunks, raising DownloadProgressChanged after
        /// each chunk and DownloadFileCompleted once at the end. A missing or zero Content-Length
        /// counts as failure, since the progress percentage needs the total.
        /// </summary>
        public async System.Threading.Tasks.Task DownloadFileAsync(System.Uri uri, string fileName) {
            // Creating the source here is what makes IsBusy true and CancelAsync effective for
            // this download.
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();
            // isCancelled means the completion event was already raised by the catch, so the
            // finally block must not raise it again.
            bool isCancelled = false;
            System.Exception exceptionClass = null;

            try {
                // ResponseHeadersRead returns once headers arrive, so the body is streamed instead
                // of buffered; a cancel during this wait throws and is reported by the catch.
                using (var response = await this.GetAsync(uri, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, _cancellationTokenSource.Token)) {
                    response.EnsureSuccessStatusCode();
                    using (var stream = await response.Content.ReadAsStreamAsync()) {
                        long totalBytes = response.Content.Headers.ContentLength.GetValueOrDefault(-1);
                        // GetValueOrDefault(-1) maps a missing header to -1, so a missing or zero
                        // length both throw and are reported as an error.
                        if (totalBytes <= 0) throw new System.ApplicationException("Content length not readable!");
                        long totalBytesRead = 0;

                        // Buffer size equals the file length when that fits in an int, else 1024;
                        // the final true opens the file for asynchronous I/O, and FileMode.Create
                        // truncates an existing file.
                        using (var fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None, totalBytes > int.MaxValue ? 1024 : (int)totalBytes, true)) {
                            while (true) {
                                // Polled before each read, so a cancel here ends the loop without
                                // an exception and is reported as Cancelled in finally.
                                if (_cancellationTokenSource.IsCancellationRequested)
                                    break;
                                byte[] bytes = new byte[1024];
                                int read = await stream.ReadAsync(bytes, 0, bytes.Length);
                                if (read == 0) break;
                                await fileStream.WriteAsync(bytes, 0, read);
                                totalBytesRead += read;
                                // For a 5000-byte file the events carry 20, 41, 61, 82 and 100
                                // percent after reads of 1024, 1024, 1024, 1024 and 904 bytes.
                                this.DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs(totalBytesRead, totalBytes));
                            }
                        }
                    }
                }
            } catch (System.Exception ex) {
                // Reports the failure at once with Cancelled false; this runs before finally, so
                // handlers still see IsBusy true.
                exceptionClass = ex;
                this.DownloadFileCompleted?.Invoke(this, new DownloadFileCompletedEventArgs(false, exceptionClass));
                isCancelled = true;
            } finally {
                // Clearing the source in finally makes IsBusy false on every exit path.
                bool isCanceledByUser = false;
                if (_cancellationTokenSource != null) {
                    isCanceledByUser = _cancellationTokenSource.IsCancellationRequested;
                    _cancellationTokenSource.Dispose();
                    _cancellationTokenSource = null;
                }
                // Reached after normal completion or a cancel seen in the loop; Cancelled reflects
                // whether a cancel was requested.
                if (!isCancelled) {
                    this.DownloadFileCompleted?.Invoke(this, new DownloadFileCompletedEventArgs(isCanceledByUser, null));
                }
            }
        }

        /// <summary>
        /// This event and its types are internal, unlike the other download events, so only code in
        /// the same assembly can subscribe.
        /// </summary>
        internal event DownloadFileCompletedEventHandler DownloadFileCompleted;
        internal delegate void DownloadFileCompletedEventHandler(object sender, DownloadFileCompletedEventArgs e);
        /// <summary>
        /// Cancelled is true only for a cancel seen in the loop; Error is set only when an
        /// exception was caught.
        /// </summary>
        internal class DownloadFileCompletedEventArgs : System.EventArgs {
            internal bool Cancelled {
                get;
                private set;
            }
            internal System.Exception Error {
                get;
                private set;
            }
            internal DownloadFileCompletedEventArgs(bool cancelled, System.Exception error) {
                this.Cancelled = cancelled;
                this.Error = error;
            }
        }

        public event DownloadProgressChangedEventHandler DownloadProgressChanged;
        public delegate void DownloadProgressChangedEventHandler(object sender, DownloadProgressChangedEventArgs e);
        public class DownloadProgressChangedEventArgs : System.EventArgs {

            /// <summary>
            /// Whole percent from 0 to 100, based on the Content-Length total.
            /// </summary>
            public System.Int32 ProgressPercentage { get; private set; }

            internal DownloadProgressChangedEventArgs(long totalBytesRead, long totalBytes) : base() {
                // Math.Round defaults to banker's rounding, so 1024 of 5000 bytes (20.48) gives 20
                // and an exact 12.5 would give 12; decimal keeps the product exact for large byte
                // counts. totalBytes is positive because DownloadFileAsync rejects zero or missing
                // lengths.
                this.ProgressPercentage = System.Convert.ToInt32(System.Math.Round((new decimal(100) * System.Convert.ToDecimal(totalBytesRead)) / System.Convert.ToDecimal(totalBytes), 0));
            }}
        #endregion

        /// <summary>
        /// Blocking download with no events, progress or cancellation: the buffered body is copied
        /// into the file, and failures throw to the caller. Only DefaultRequestHeaders apply, not
        /// Headers.
        /// </summary>
        public void DownloadFile(System.Uri uri, string fileName) {
            using (var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, uri)) {
                using (var response = Send(request)) {
                    response.EnsureSuccessStatusCode();
                    using (var fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None)) {
                        response.Content.ReadAsStream().CopyTo(fileStream);
                    }
                }
            }
        }
    }
}
