using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using log4net;
using Newtonsoft.Json;

namespace Welravo.JalreTec.ManagementConsole.RestApi
{
    /// <summary>
    /// One HTTP request to a server's admin API: http(s)://host:port + path + ?query.
    /// </summary>
    internal abstract class RestApiRequestBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The header that marks a request for one backend of a load balancer.
        /// </summary>
        public const string BackendIdHeader = "X-Backend-Id";

        private readonly ServerData serverData;
        private readonly string path;
        private readonly string method;
        private HttpWebRequest request;
        private byte[] requestBody;
        private string responseText;

        protected RestApiRequestBase(ServerData serverData, string path, string query, string method)
        {
            this.serverData = serverData;
            this.path = path;
            this.method = method;
            Query = query;
            TimeoutInSeconds = 30;
        }

        /// <summary>
        /// The query without '?'; it may change until the request is first used.
        /// </summary>
        public string Query { get; set; }

        public int TimeoutInSeconds { get; set; }

        public event EventHandler ResponseReceiving;
        public event EventHandler<RestApiEventArgs> ResponseReceived;

        private HttpWebResponse response;

        // Set when a Received handler takes the answer itself, to read its body as a stream.
        private bool responseHandedOn;

        /// <summary>
        /// The answer of a successful request; its body is left unread for the caller.
        /// </summary>
        public HttpWebResponse Response
        {
            get
            {
                responseHandedOn = true;
                return response;
            }
            private set { response = value; }
        }

        public WebException ResponseException { get; private set; }

        /// <summary>
        /// The error body that came with ResponseException, or null.
        /// </summary>
        public string ExceptionBody { get; private set; }

        /// <summary>
        /// The web request, made on first use from the query as it is then; null when the address
        /// is not valid.
        /// </summary>
        protected HttpWebRequest Request
        {
            get
            {
                if (request == null)
                {
                    request = CreateRequest();
                }
                return request;
            }
        }

        public Uri Uri
        {
            get
            {
                string scheme = serverData.Secure ? "https" : "http";
                string url = scheme + "://" + serverData.Hostname + ":" + serverData.Port + path;
                if (!string.IsNullOrEmpty(Query))
                {
                    url += "?" + Query;
                }
                return new Uri(url);
            }
        }

        private HttpWebRequest CreateRequest()
        {
            log.Trace();
            try
            {
                var webRequest = (HttpWebRequest)WebRequest.Create(Uri);
                webRequest.Method = method;
                webRequest.KeepAlive = false;
                if (!string.IsNullOrEmpty(serverData.Username))
                {
                    string token = Convert.ToBase64String(Encoding.UTF8.GetBytes(serverData.Username + ":" + serverData.Password));
                    webRequest.Headers[HttpRequestHeader.Authorization] = "Basic " + token;
                }
                if (serverData.BackendId.HasValue)
                {
                    webRequest.Headers[BackendIdHeader] = serverData.BackendId.Value.ToString();
                }
                webRequest.ServerCertificateValidationCallback = OnValidateCertificate;
                return webRequest;
            }
            catch (UriFormatException e)
            {
                log.ErrorFormat("Invalid server address: {0}", e.Message);
                return null;
            }
        }

        /// <summary>
        /// An untrusted certificate passes only once the user has accepted it; it is kept so
        /// that the user can view it.
        /// </summary>
        private bool OnValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None || serverData.IsCertVerified)
            {
                return true;
            }
            // A copy: the runtime may release the one it passes once the handshake is over.
            serverData.Certificate = new X509Certificate2(certificate.GetRawCertData());
            return false;
        }

        public void SetRequestBody(byte[] body)
        {
            requestBody = body;
        }

        public void SetRequestBody(string body)
        {
            requestBody = Encoding.UTF8.GetBytes(body ?? string.Empty);
        }

        /// <summary>
        /// Sends the request and waits for the answer; raises no events.
        /// </summary>
        public void GetResponseSync()
        {
            log.Trace();
            var webRequest = Request;
            if (webRequest == null)
            {
                ResponseException = new WebException("Invalid server address: " + serverData.Hostname + ":" + serverData.Port);
                return;
            }
            try
            {
                webRequest.Timeout = TimeoutInSeconds * 1000;
                webRequest.ReadWriteTimeout = TimeoutInSeconds * 1000;
                if (requestBody != null)
                {
                    webRequest.ContentLength = requestBody.Length;
                    using (var stream = webRequest.GetRequestStream())
                    {
                        stream.Write(requestBody, 0, requestBody.Length);
                    }
                }
                else if (method == "PUT" || method == "POST")
                {
                    webRequest.ContentLength = 0;
                }
                Response = (HttpWebResponse)webRequest.GetResponse();
            }
            catch (WebException e)
            {
                log.ErrorFormat("{0} {1}: {2}", method, webRequest.RequestUri, e.Message);
                ResponseException = e;
                var errorResponse = e.Response as HttpWebResponse;
                if (errorResponse != null)
                {
                    using (var reader = new StreamReader(errorResponse.GetResponseStream()))
                    {
                        ExceptionBody = reader.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Sends the request on a worker thread; ResponseReceiving and then ResponseReceived are
        /// raised on the caller's synchronization context (the UI thread), or on the worker thread
        /// when the caller has none.
        /// </summary>
        public void GetResponseAsync()
        {
            log.Trace();
            var context = SynchronizationContext.Current;
            ThreadPool.QueueUserWorkItem(state =>
            {
                GetResponseSync();
                if (context != null)
                {
                    context.Post(s => RaiseResponseEvents(), null);
                }
                else
                {
                    RaiseResponseEvents();
                }
            });
        }

        private void RaiseResponseEvents()
        {
            var receiving = ResponseReceiving;
            if (receiving != null)
            {
                receiving(this, EventArgs.Empty);
            }
            var received = ResponseReceived;
            if (received != null)
            {
                var args = new RestApiEventArgs(this);
                responseHandedOn = false;
                received(this, args);
            }
            // A body nobody read or took keeps its connection: two of them block the server's
            // next requests.
            if (response != null && !responseHandedOn)
            {
                response.Close();
            }
            if (IsServerGone())
            {
                serverData.OnOffline();
            }
        }

        /// <summary>
        /// The server did not answer, or the balancer answered that the backend is not running.
        /// </summary>
        private bool IsServerGone()
        {
            if (ResponseException == null)
            {
                return false;
            }
            var errorResponse = ResponseException.Response as HttpWebResponse;
            if (errorResponse != null)
            {
                return errorResponse.StatusCode == HttpStatusCode.ServiceUnavailable;
            }
            return ResponseException.Status == WebExceptionStatus.ConnectFailure;
        }

        /// <summary>
        /// The body of a successful answer as text, read once.
        /// </summary>
        public string GetResponseText()
        {
            if (responseText == null && response != null)
            {
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    responseText = reader.ReadToEnd();
                }
            }
            return responseText;
        }

        /// <summary>
        /// The body of a successful answer as JSON; default(T) when the request failed.
        /// </summary>
        public T DeserializeResponseAsJson<T>()
        {
            string text = GetResponseText();
            if (string.IsNullOrEmpty(text))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(text);
        }
    }
}
