// Stand-in for Unity's web requests: UnityWebRequest, its upload and download handlers and its async
// operation (UnityEngine.Networking), and the legacy WWW and WWWForm (UnityEngine).
// Requests are real HTTP through one shared HttpClient, run on a background task so the frame never blocks;
// the result is handed back to the loop with Engine.Post, where the request's fields are set and its operation
// finishes. Only loopback hosts are contacted: any other host fails as an unresolved host would.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Each request is sent at most once. SendWebRequest copies the url, method, headers and a
    /// clone of the upload bytes into an HttpRequestMessage on the loop, so headers set after
    /// sending have no effect. An unparsable URL, or a scheme other than http or https, becomes
    /// "Malformed URL" and is posted without any send. Run awaits the response and maps exceptions
    /// to Unity's error texts through NetworkErrorOf; a code of 400 or more gets an "HTTP/1.1 code
    /// reason" error, using ReasonOf when the server sends no reason phrase. CompleteNetwork or
    /// CompleteHttp then sets the fields, and Finish fills the download handler and marks the
    /// request and its operation done, so until then the request reads as unsent (isDone false,
    /// responseCode 0, error null). WWWForm urlencodes its fields for UnityWebRequest.Post, and WWW
    /// wraps a GET and drops the "HTTP/1.1 " prefix from its error.
    /// </summary>
    public class UploadHandler
    {
        internal byte[] payload;
        internal string defaultContentType;

        public byte[] data
        {
            get { return payload; }
        }

        public string contentType
        {
            get { return defaultContentType; }
            set { defaultContentType = value; }
        }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            payload = data;
            defaultContentType = "application/octet-stream";
        }
    }

    public class DownloadHandler
    {
        internal byte[] received = new byte[0];

        public string text
        {
            get { return Encoding.UTF8.GetString(received); }
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest
    {
        // One client for every request; a request that takes longer than this fails as a timeout.
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false })
        {
            // Unity's UnityWebRequest.timeout defaults to 0, meaning no limit, and can be set per
            // request; this stub has no timeout property, so every request gets this fixed limit
            // and fails with "Request timeout" once it passes.
            Timeout = TimeSpan.FromSeconds(30)
        };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation operation;

        public string url;
        public string method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;

        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }

        public bool isHttpError
        {
            get { return !isNetworkError && responseCode >= 400; }
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "GET");
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST");
            UploadHandlerRaw upload = new UploadHandlerRaw(formData.data);
            upload.contentType = formData.headers["Content-Type"];
            request.uploadHandler = upload;
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "PUT");
            request.uploadHandler = new UploadHandlerRaw(bodyData);
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            requestHeaders[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the first operation and sends nothing, whereas Unity's
            // SendWebRequest throws InvalidOperationException when the request has already been
            // sent.
            if (operation != null)
            {
                return operation;
            }
            operation = new UnityWebRequestAsyncOperation();

            // Everything the background task needs is copied here, on the loop.
            HttpRequestMessage message = null;
            string failure = null;
            try
            {
                message = BuildMessage();
            }
            catch (UriFormatException)
            {
                failure = "Malformed URL";
            }
            catch (ArgumentException)
            {
                failure = "Malformed URL";
            }
            if (message != null && !IsLoopback(message.RequestUri))
            {
                failure = "Cannot resolve destination host";
                message.Dispose();
                message = null;
            }

            if (message == null)
            {
                Engine.Post(() => CompleteNetwork(failure));
                return operation;
            }

            Task.Run(() => Run(message));
            return operation;
        }

        HttpRequestMessage BuildMessage()
        {
            Uri uri = new Uri(url, UriKind.Absolute);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                throw new UriFormatException();
            }
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method ?? "GET"), uri);
            string contentType = null;
            foreach (KeyValuePair<string, string> header in requestHeaders)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    contentType = header.Value;
                }
                else
                {
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            if (uploadHandler != null && uploadHandler.data != null)
            {
                ByteArrayContent content = new ByteArrayContent((byte[])uploadHandler.data.Clone());
                string type = contentType ?? uploadHandler.contentType;
                if (!string.IsNullOrEmpty(type))
                {
                    content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                message.Content = content;
            }
            return message;
        }

        static bool IsLoopback(Uri uri)
        {
            if (uri.IsLoopback)
            {
                return true;
            }
            IPAddress address;
            return IPAddress.TryParse(uri.Host.Trim('[', ']'), out address) && IPAddress.IsLoopback(address);
        }

        async Task Run(HttpRequestMessage message)
        {
            long code;
            byte[] body;
            string httpError = null;
            try
            {
                using (message)
                using (HttpResponseMessage response = await client.SendAsync(message).ConfigureAwait(false))
                {
                    code = (long)response.StatusCode;
                    body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (code >= 400)
                    {
                        string reason = string.IsNullOrEmpty(response.ReasonPhrase) ? ReasonOf(code) : response.ReasonPhrase;
                        httpError = "HTTP/1.1 " + code + " " + reason;
                    }
                }
            }
            catch (Exception e)
            {
                string networkError = NetworkErrorOf(e);
                Engine.Post(() => CompleteNetwork(networkError));
                return;
            }
            Engine.Post(() => CompleteHttp(code, body, httpError));
        }

        static string NetworkErrorOf(Exception e)
        {
            if (e is TaskCanceledException || e is OperationCanceledException || e is TimeoutException)
            {
                return "Request timeout";
            }
            HttpRequestException httpException = e as HttpRequestException;
            if (httpException != null)
            {
                switch (httpException.HttpRequestError)
                {
                    case HttpRequestError.NameResolutionError:
                        return "Cannot resolve destination host";
                    case HttpRequestError.ConnectionError:
                        return "Cannot connect to destination host";
                    case HttpRequestError.SecureConnectionError:
                        return "Unable to complete SSL connection";
                    case HttpRequestError.ResponseEnded:
                        return "Received no data in response";
                }
                SocketException socketException = httpException.InnerException as SocketException;
                if (socketException != null)
                {
                    return socketException.SocketErrorCode == SocketError.HostNotFound
                        ? "Cannot resolve destination host"
                        : "Cannot connect to destination host";
                }
            }
            return "Unknown Error";
        }

        static string ReasonOf(long code)
        {
            switch (code)
            {
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                case 405: return "Method Not Allowed";
                case 409: return "Conflict";
                case 500: return "Internal Server Error";
                case 502: return "Bad Gateway";
                case 503: return "Service Unavailable";
                default: return "Unknown";
            }
        }

        // Runs on the loop: a connection that never got an answer.
        void CompleteNetwork(string networkError)
        {
            isNetworkError = true;
            responseCode = 0;
            error = networkError;
            Finish(null);
        }

        // Runs on the loop: the server answered, with an error text when its code is 400 or more.
        void CompleteHttp(long code, byte[] body, string httpError)
        {
            isNetworkError = false;
            responseCode = code;
            error = httpError;
            Finish(body);
        }

        void Finish(byte[] body)
        {
            if (downloadHandler != null)
            {
                downloadHandler.received = body ?? new byte[0];
            }
            isDone = true;
            operation.Finish();
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public byte[] data
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in fields)
                {
                    if (builder.Length > 0)
                    {
                        builder.Append('&');
                    }
                    builder.Append(WebUtility.UrlEncode(pair.Key)).Append('=').Append(WebUtility.UrlEncode(pair.Value));
                }
                return Encoding.UTF8.GetBytes(builder.ToString());
            }
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = "application/x-www-form-urlencoded";
                return result;
            }
        }
    }

    // The legacy request: a GET that starts when made; yielding it waits until it is done.
    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest request;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public override bool keepWaiting
        {
            get { return !request.isDone; }
        }

        public bool isDone
        {
            get { return request.isDone; }
        }

        public string text
        {
            get { return request.isDone ? request.downloadHandler.text : ""; }
        }

        // Null on success; the connection failure, or the code and reason of an HTTP error.
        public string error
        {
            get
            {
                if (!request.isDone)
                {
                    return null;
                }
                if (request.isNetworkError)
                {
                    return request.error;
                }
                if (request.responseCode >= 400)
                {
                    string httpError = request.error ?? "";
                    const string prefix = "HTTP/1.1 ";
                    return httpError.StartsWith(prefix) ? httpError.Substring(prefix.Length) : httpError;
                }
                return null;
            }
        }
    }
}
