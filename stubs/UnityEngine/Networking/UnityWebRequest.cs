// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (web request module): real HTTP over HttpClient (and file:// reads), finished on the
// engine's main thread like Unity's. Only loopback hosts (localhost, 127.x.x.x, ::1) are reached: any other host fails as on a machine without
// network ("Cannot resolve destination host"), so no run or test talks to an outside address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress = 0,
            Success = 1,
            ConnectionError = 2,
            ProtocolError = 3,
            DataProcessingError = 4
        }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbCREATE = "CREATE";
        public const string kHttpVerbDELETE = "DELETE";

        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = true, MaxAutomaticRedirections = 32, UseCookies = false })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> m_ResponseHeaders;
        CancellationTokenSource m_Cts;
        UnityWebRequestAsyncOperation m_Operation;
        bool m_Sent;
        bool m_Disposed;
        volatile float m_DownloadProgress = -1f;
        long m_DownloadedBytes;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(Uri uri) : this() { this.uri = uri; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(Uri uri, string method) { this.uri = uri; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }
        public UnityWebRequest(Uri uri, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.uri = uri; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get => url == null ? null : new Uri(url, UriKind.RelativeOrAbsolute); set => url = value?.OriginalString; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        /// <summary>
        /// Nothing in this stub consults the handler when connecting; it is only disposed. Unity
        /// passes the server certificate of an https request to the handler's ValidateCertificate.
        /// </summary>
        public CertificateHandler certificateHandler { get; set; }
        public int timeout { get; set; }
        /// <summary>
        /// The value is not applied in this stub, since the shared client always follows up to 32
        /// redirects; Unity stops at the limit set here.
        /// </summary>
        public int redirectLimit { get; set; } = 32;
        /// <summary>
        /// This flag and chunkedTransfer below are stored but not sent in this stub, whereas Unity
        /// applies them to the request it builds.
        /// </summary>
        public bool useHttpContinue { get; set; } = true;
        public bool chunkedTransfer { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; } = -1;
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isModifiable => !m_Sent;
        [Obsolete] public bool isNetworkError => result == Result.ConnectionError;
        [Obsolete] public bool isHttpError => result == Result.ProtocolError;
        public float downloadProgress => isDone ? 1f : m_DownloadProgress;
        /// <summary>
        /// In this stub progress is 0 before sending, 0.5 once sent and 1 when done, whatever the
        /// number of bytes sent; Unity reports the fraction of the body already uploaded.
        /// </summary>
        public float uploadProgress => isDone ? 1f : (m_Sent ? 0.5f : 0f);
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref m_DownloadedBytes);
        public ulong uploadedBytes { get; private set; }

        public void SetRequestHeader(string name, string value)
        {
            if (m_Sent) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            m_RequestHeaders[name] = value;
        }

        public string GetRequestHeader(string name) => m_RequestHeaders.TryGetValue(name, out var v) ? v : null;

        public string GetResponseHeader(string name) => m_ResponseHeaders != null && m_ResponseHeaders.TryGetValue(name, out var v) ? v : null;

        public Dictionary<string, string> GetResponseHeaders() => m_ResponseHeaders == null ? null : new Dictionary<string, string>(m_ResponseHeaders);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (m_Sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            m_Sent = true;
            m_Operation = new UnityWebRequestAsyncOperation(this);
            // Finished on the engine's main thread (next frame); with no engine running yet, on the I/O thread itself.
            var ctx = Engine.ContextIfStarted;
            m_Cts = new CancellationTokenSource();
            if (timeout > 0) m_Cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            var token = m_Cts.Token;
            byte[] body = uploadHandler?.data;
            string contentType = uploadHandler?.contentType;
            Task.Run(async () =>
            {
                Outcome outcome;
                try { outcome = await Run(body, contentType, token).ConfigureAwait(false); }
                catch (Exception e) { outcome = new Outcome { Result = Result.ConnectionError, Error = e.Message }; }
                if (ctx != null) ctx.Post(_ => Finish(outcome), null);
                else Finish(outcome);
            });
            return m_Operation;
        }

        [Obsolete] public AsyncOperation Send() => SendWebRequest();

        sealed class Outcome
        {
            public Result Result;
            public string Error;
            public long Code;
            public byte[] Data;
            public Dictionary<string, string> Headers;
        }

        static bool IsLoopback(Uri u)
        {
            if (u.IsLoopback) return true;
            return IPAddress.TryParse(u.Host.Trim('[', ']'), out var ip) && IPAddress.IsLoopback(ip);
        }

        async Task<Outcome> Run(byte[] body, string contentType, CancellationToken token)
        {
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out var target))
                return new Outcome { Result = Result.ConnectionError, Error = "Cannot resolve destination host" };

            if (target.IsFile)
            {
                string path = target.LocalPath;
                if (!File.Exists(path)) return new Outcome { Result = Result.ConnectionError, Error = "Cannot connect to destination host" };
                var bytes = await File.ReadAllBytesAsync(path, token).ConfigureAwait(false);
                Interlocked.Exchange(ref m_DownloadedBytes, bytes.Length);
                return new Outcome { Result = Result.Success, Code = 0, Data = bytes, Headers = new Dictionary<string, string>() };
            }

            if (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps)
                return new Outcome { Result = Result.ConnectionError, Error = "Unsupported Protocol" };
            if (!IsLoopback(target))
                return new Outcome { Result = Result.ConnectionError, Error = "Cannot resolve destination host" };

            using var msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), target);
            if (body != null)
            {
                msg.Content = new ByteArrayContent(body);
                if (!string.IsNullOrEmpty(contentType)) msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                uploadedBytes = (ulong)body.Length;
            }
            foreach (var h in m_RequestHeaders)
            {
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && msg.Content != null)
                {
                    msg.Content.Headers.Remove("Content-Type");
                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                else if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }

            try
            {
                using var resp = await s_Client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false);
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in resp.Headers) headers[h.Key] = string.Join(", ", h.Value);
                foreach (var h in resp.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                long? length = resp.Content.Headers.ContentLength;
                using var stream = await resp.Content.ReadAsStreamAsync(token).ConfigureAwait(false);
                using var ms = new MemoryStream();
                var buffer = new byte[81920];
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
                {
                    ms.Write(buffer, 0, read);
                    Interlocked.Add(ref m_DownloadedBytes, read);
                    if (length > 0) m_DownloadProgress = (float)ms.Length / length.Value;
                }
                int code = (int)resp.StatusCode;
                var outcome = new Outcome { Code = code, Data = ms.ToArray(), Headers = headers, Result = Result.Success };
                if (code >= 400)
                {
                    outcome.Result = Result.ProtocolError;
                    outcome.Error = $"HTTP/1.1 {code} {resp.ReasonPhrase}";
                }
                return outcome;
            }
            catch (OperationCanceledException)
            {
                return new Outcome { Result = Result.ConnectionError, Error = m_Aborted ? "Request aborted" : "Request timeout" };
            }
            catch (HttpRequestException e)
            {
                return new Outcome { Result = Result.ConnectionError, Error = e.InnerException is System.Net.Sockets.SocketException ? "Cannot connect to destination host" : e.Message };
            }
        }

        volatile bool m_Aborted;

        void Finish(Outcome outcome)
        {
            if (isDone) return;
            responseCode = outcome.Code;
            m_ResponseHeaders = outcome.Headers;
            result = outcome.Result;
            error = outcome.Error;
            if (outcome.Data != null && downloadHandler != null && !m_Disposed)
            {
                string handlerError = downloadHandler.Receive(outcome.Data, this);
                if (handlerError != null && result == Result.Success)
                {
                    result = Result.DataProcessingError;
                    error = handlerError;
                }
            }
            isDone = true;
            m_Operation?.Complete();
        }

        public void Abort()
        {
            if (isDone || !m_Sent) return;
            m_Aborted = true;
            m_Cts?.Cancel();
        }

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            if (!isDone) Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
            if (disposeCertificateHandlerOnDispose) certificateHandler?.Dispose();
        }

        // ---- factories ----

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Delete(Uri uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Head(Uri uri) => new UnityWebRequest(uri, kHttpVerbHEAD);

        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(Uri uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Put(Uri uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

        [Obsolete] public static UnityWebRequest Post(string uri, string postData) => PostForm(uri, postData);

        static UnityWebRequest PostForm(string uri, string postData)
        {
            var req = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (!string.IsNullOrEmpty(postData))
                req.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(EscapeURL(postData).Replace("%3d", "=").Replace("%3D", "=").Replace("%26", "&"))) { contentType = "application/x-www-form-urlencoded" };
            return req;
        }

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            var req = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (postData != null) req.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData)) { contentType = contentType };
            return req;
        }

        public static UnityWebRequest Post(Uri uri, string postData, string contentType) => Post(uri.OriginalString, postData, contentType);

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var req = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (formData != null)
            {
                req.uploadHandler = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] };
                foreach (var h in formData.headers) if (h.Key != "Content-Type") req.SetRequestHeader(h.Key, h.Value);
            }
            return req;
        }

        public static UnityWebRequest Post(Uri uri, WWWForm formData) => Post(uri.OriginalString, formData);

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var req = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            byte[] data = SerializeSimpleForm(formFields);
            if (data != null) req.uploadHandler = new UploadHandlerRaw(data) { contentType = "application/x-www-form-urlencoded" };
            return req;
        }

        public static UnityWebRequest Post(Uri uri, Dictionary<string, string> formFields) => Post(uri.OriginalString, formFields);

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            byte[] boundary = GenerateBoundary();
            return Post(uri, multipartFormSections, boundary);
        }

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections, byte[] boundary)
        {
            var req = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            byte[] data = SerializeFormSections(multipartFormSections, boundary);
            req.uploadHandler = new UploadHandlerRaw(data) { contentType = "multipart/form-data; boundary=" + Encoding.UTF8.GetString(boundary) };
            return req;
        }

        public static UnityWebRequest PostWwwForm(string uri, string form) => PostForm(uri, form);

        public static byte[] SerializeSimpleForm(Dictionary<string, string> formFields)
        {
            if (formFields == null) return null;
            string s = string.Join("&", formFields.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? "")));
            return Encoding.UTF8.GetBytes(s);
        }

        public static byte[] GenerateBoundary()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var rnd = new System.Random();
            var b = new byte[40];
            for (int i = 0; i < b.Length; i++) b[i] = (byte)chars[rnd.Next(chars.Length)];
            return b;
        }

        public static byte[] SerializeFormSections(List<IMultipartFormSection> multipartFormSections, byte[] boundary)
        {
            var ms = new MemoryStream();
            string b = Encoding.UTF8.GetString(boundary);
            void W(string s) { var bytes = Encoding.UTF8.GetBytes(s); ms.Write(bytes, 0, bytes.Length); }
            foreach (var section in multipartFormSections)
            {
                W("--" + b + "\r\n");
                string disposition = "form-data";
                if (!string.IsNullOrEmpty(section.sectionName)) disposition += $"; name=\"{section.sectionName}\"";
                if (!string.IsNullOrEmpty(section.fileName)) disposition += $"; filename=\"{section.fileName}\"";
                W("Content-Disposition: " + disposition + "\r\n");
                if (!string.IsNullOrEmpty(section.contentType)) W("Content-Type: " + section.contentType + "\r\n");
                W("\r\n");
                var data = section.sectionData ?? new byte[0];
                ms.Write(data, 0, data.Length);
                W("\r\n");
            }
            W("--" + b + "--\r\n");
            return ms.ToArray();
        }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);

        /// <summary>
        /// The Encoding argument is ignored in this stub, and text is always percent-encoded as
        /// UTF-8, whereas Unity encodes with the encoding given.
        /// </summary>
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s == "") return "";
            return WebUtility.UrlEncode(s);
        }

        public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);

        /// <summary>
        /// The Encoding argument is ignored in this stub, and the text is decoded as UTF-8, whereas
        /// Unity decodes with the encoding given.
        /// </summary>
        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.IndexOf('%') == -1 && s.IndexOf('+') == -1) return s;
            return WebUtility.UrlDecode(s);
        }

        /// <summary>
        /// Both overloads do nothing in this stub, because the shared client has UseCookies off and
        /// keeps no cookies; Unity empties its cookie cache, all of it or for the given host.
        /// </summary>
        public static void ClearCookieCache() { }
        public static void ClearCookieCache(Uri uri) { }
    }
}
