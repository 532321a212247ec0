// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP through one shared HttpClient, results applied on the player loop. Not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// SendWebRequest() sends the request on the thread pool; when it ends, the outcome (responseCode, headers, body,
    /// result, error, isDone) is applied from EngineLoop.Updated, so game code only sees it change between frames.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// DataProcessingError is never produced in this stub; Unity ends a request with it when
        /// the download handler fails to process the received data.
        /// </summary>
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT",
            kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";

        private static readonly HttpClient Http = new HttpClient(new SocketsHttpHandler { UseCookies = false, AllowAutoRedirect = true })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan,
        };

        private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> _responseHeaders;
        private CancellationTokenSource _cancel;
        private UnityWebRequestAsyncOperation _operation;
        private string _method = kHttpVerbGET;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(Uri uri) { url = uri?.ToString(); }
        public UnityWebRequest(string url, string method) : this(url) { this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value?.ToString(); }
        public string method { get => _method; set => _method = string.IsNullOrEmpty(value) ? throw new ArgumentException("Cannot set a UnityWebRequest's method to an empty or null string") : value; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        /// <summary>Seconds before the request is aborted with "Request timeout"; 0 means no limit.</summary>
        public int timeout { get; set; }
        /// <summary>
        /// Neither redirectLimit nor useHttpContinue reaches the shared HttpClient, so redirects
        /// follow its handler's own limit; Unity fails a request once it is redirected more times
        /// than this limit.
        /// </summary>
        public int redirectLimit { get; set; } = 32;
        public bool useHttpContinue { get; set; } = true;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public long responseCode { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isModifiable => _operation == null;
        /// <summary>
        /// Progress is only -1 before sending, 0 while in flight and 1 when done, and
        /// downloadedBytes is set only as the response is applied; Unity reports fractions and byte
        /// counts as data moves.
        /// </summary>
        public float downloadProgress => isDone ? 1f : (_operation == null ? -1f : 0f);
        public float uploadProgress => isDone ? 1f : (_operation == null ? -1f : 0f);
        public ulong downloadedBytes { get; private set; }
        public ulong uploadedBytes { get; private set; }
        [Obsolete] public bool isNetworkError => result == Result.ConnectionError;
        [Obsolete] public bool isHttpError => result == Result.ProtocolError;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => Get(uri.ToString());
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);

        public static UnityWebRequest Put(string uri, byte[] bodyData)
            => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));

        public static UnityWebRequest Put(string uri, string bodyData)
            => Put(uri, System.Text.Encoding.UTF8.GetBytes(bodyData ?? string.Empty));

        /// <summary>Sends <paramref name="postData"/> as-is with the given content type.</summary>
        public static UnityWebRequest Post(string uri, string postData, string contentType)
            => new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(postData ?? string.Empty)) { contentType = contentType });

        public static UnityWebRequest Post(string uri, string form) => Post(uri, form, "application/x-www-form-urlencoded");

        /// <summary>Form-style escaping: spaces become '+', everything outside [A-Za-z0-9-_.!*()] becomes %XX of its UTF-8 bytes.</summary>
        public static string EscapeURL(string s) => s == null ? throw new ArgumentNullException(nameof(s)) : WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => s == null ? throw new ArgumentNullException(nameof(s)) : WebUtility.UrlDecode(s);

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a request header with a null value");
            if (!isModifiable) throw new InvalidOperationException("UnityWebRequest has already been sent; its headers cannot be altered");
            _requestHeaders[name] = value;
        }

        public string GetRequestHeader(string name) => _requestHeaders.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => _responseHeaders != null && _responseHeaders.TryGetValue(name, out var v) ? v : null;
        /// <summary>Null until a response arrived.</summary>
        public Dictionary<string, string> GetResponseHeaders() => _responseHeaders;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; you cannot send it again");
            _operation = new UnityWebRequestAsyncOperation(this);
            if (!Uri.TryCreate(url, UriKind.Absolute, out var target) || (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
            {
                Finish(Result.ConnectionError, string.IsNullOrEmpty(url) ? "No URL specified" : "Cannot resolve destination host");
                return _operation;
            }

            HttpRequestMessage message = BuildMessage(target);
            _cancel = new CancellationTokenSource();
            if (timeout > 0) _cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            CancellationToken token = _cancel.Token;
            UniTaskLoop.BeginIO();
            Task.Run(async () =>
            {
                Action apply;
                try { apply = await SendAsync(message, token); }
                catch (Exception e) { apply = () => Finish(Result.ConnectionError, e.Message); }
                finally { message.Dispose(); }
                UniTaskLoop.Post(apply);
                UniTaskLoop.EndIO();
            });
            return _operation;
        }

        private HttpRequestMessage BuildMessage(Uri target)
        {
            var message = new HttpRequestMessage(new HttpMethod(method), target);
            if (uploadHandler != null)
            {
                byte[] body = uploadHandler.payload ?? Array.Empty<byte>();
                message.Content = new ByteArrayContent(body);
                message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                uploadedBytes = (ulong)body.Length;
            }
            foreach (var header in _requestHeaders)
            {
                if (message.Headers.TryAddWithoutValidation(header.Key, header.Value)) continue;
                if (message.Content == null) continue; // a content header without a body is not sent
                message.Content.Headers.Remove(header.Key);
                message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return message;
        }

        /// <summary>Runs on the thread pool; returns what to apply on the player loop.</summary>
        private async Task<Action> SendAsync(HttpRequestMessage message, CancellationToken token)
        {
            try
            {
                using HttpResponseMessage response = await Http.SendAsync(message, HttpCompletionOption.ResponseContentRead, token);
                byte[] body = await response.Content.ReadAsByteArrayAsync(token);
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                string contentType = response.Content.Headers.ContentType?.ToString();
                int code = (int)response.StatusCode;
                string status = $"HTTP/{response.Version.Major}.{response.Version.Minor} {code} {response.ReasonPhrase}";
                return () =>
                {
                    if (isDone) return;
                    responseCode = code;
                    _responseHeaders = headers;
                    downloadedBytes = (ulong)body.Length;
                    downloadHandler?.Receive(body, contentType);
                    if (code >= 400) Finish(Result.ProtocolError, status);
                    else Finish(Result.Success, null);
                };
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                return () => Finish(Result.ConnectionError, _aborted ? "Request aborted" : "Request timeout");
            }
            catch (HttpRequestException e)
            {
                string text = e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host"
                    : e.HttpRequestError == HttpRequestError.ConnectionError ? "Cannot connect to destination host"
                    : "Request failed: " + e.Message;
                return () => Finish(Result.ConnectionError, text);
            }
        }

        private volatile bool _aborted;

        private void Finish(Result outcome, string message)
        {
            if (isDone) return;
            result = outcome;
            error = message;
            isDone = true;
            _operation?.MarkDone();
        }

        /// <summary>Stops a request in flight: it ends at once with ConnectionError "Request aborted".</summary>
        public void Abort()
        {
            if (_operation == null || isDone) return;
            _aborted = true;
            _cancel?.Cancel();
            Finish(Result.ConnectionError, "Request aborted");
        }

        public void Dispose()
        {
            Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }
}
