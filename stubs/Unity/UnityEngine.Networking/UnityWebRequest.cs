// Stand-in for UnityEngine.Networking.UnityWebRequest: requests sent asynchronously over one shared
// HttpClient, finished on the loop thread. The body reaches the download handler on success and on HTTP errors.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            AutomaticDecompression = DecompressionMethods.All
        })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        private readonly List<KeyValuePair<string, string>> requestHeaders = new List<KeyValuePair<string, string>>();
        private CancellationTokenSource cancel;
        private bool sent;
        private bool aborted;
        private bool done;
        private string requestUrl;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        /// <summary>A URL without a scheme is taken as http, as Unity does.</summary>
        public string url
        {
            get { return requestUrl; }
            set
            {
                requestUrl = value;
                if (string.IsNullOrEmpty(value)) return;
                if (value.StartsWith("//")) requestUrl = "http:" + value;
                else if (!value.Contains("://")) requestUrl = "http://" + value;
            }
        }

        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer() };
            if (formData == null) return request;
            byte[] data = formData.data;
            if (data.Length > 0) request.uploadHandler = new UploadHandlerRaw(data);
            foreach (KeyValuePair<string, string> header in formData.headers)
            {
                request.SetRequestHeader(header.Key, header.Value);
            }
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify the request headers");
            requestHeaders.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            requestHeaders.Add(new KeyValuePair<string, string>(name, value ?? ""));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            sent = true;
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            cancel = new CancellationTokenSource();
            CancellationToken token = cancel.Token;
            string target = url;
            string verb = string.IsNullOrEmpty(method) ? "GET" : method;
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>(requestHeaders);
            byte[] body = uploadHandler?.data;
            Task.Run(async () =>
            {
                Outcome outcome = await Fetch(target, verb, headers, body, token).ConfigureAwait(false);
                Engine.Post(() => Complete(outcome, op));
            });
            return op;
        }

        public void Dispose()
        {
            if (cancel != null && !done)
            {
                aborted = true;
                cancel.Cancel();
            }
        }

        private sealed class Outcome
        {
            public Result result;
            public byte[] body;
            public string error;
        }

        private void Complete(Outcome outcome, UnityWebRequestAsyncOperation op)
        {
            result = outcome.result;
            error = outcome.error;
            if (aborted)
            {
                result = Result.ConnectionError;
                error = "Request aborted";
            }
            if (downloadHandler != null && outcome.body != null)
            {
                downloadHandler.Receive(outcome.body);
            }
            done = true;
            cancel.Dispose();
            op.Finish();
        }

        private static async Task<Outcome> Fetch(string target, string verb, List<KeyValuePair<string, string>> headers, byte[] body, CancellationToken token)
        {
            Uri uri = MakeUri(target);
            if (uri == null) return Failed("Malformed URL");
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(verb), uri))
                {
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        // Every body is sent as application/octet-stream unless a Content-Type
                        // header replaces it below; Unity takes it from the upload handler's
                        // contentType.
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/octet-stream");
                    }
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (request.Headers.TryAddWithoutValidation(header.Key, header.Value)) continue;
                        if (request.Content == null) continue;
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead, token).ConfigureAwait(false))
                    {
                        byte[] bytes = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                        int code = (int)response.StatusCode;
                        if (code < 400) return new Outcome { result = Result.Success, body = bytes };
                        string reason = string.IsNullOrEmpty(response.ReasonPhrase)
                            ? Regex.Replace(response.StatusCode.ToString(), "(?<=[a-z])(?=[A-Z])", " ")
                            : response.ReasonPhrase;
                        return new Outcome { result = Result.ProtocolError, body = bytes, error = "HTTP/1.1 " + code + " " + reason };
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return Failed("Request aborted");
            }
            catch (HttpRequestException e)
            {
                switch (e.HttpRequestError)
                {
                    case HttpRequestError.NameResolutionError: return Failed("Cannot resolve destination host");
                    case HttpRequestError.SecureConnectionError: return Failed("Unable to complete SSL connection");
                    case HttpRequestError.ResponseEnded: return Failed("Received no data in response");
                    default: return Failed("Cannot connect to destination host");
                }
            }
            catch (Exception)
            {
                return Failed("Cannot connect to destination host");
            }
        }

        private static Outcome Failed(string error)
        {
            return new Outcome { result = Result.ConnectionError, error = error };
        }

        private static Uri MakeUri(string target)
        {
            if (string.IsNullOrEmpty(target)) return null;
            if (!Uri.TryCreate(target, UriKind.Absolute, out Uri uri)) return null;
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return null;
            return uri;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation()
        {
        }
    }
}
