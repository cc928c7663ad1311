// Stand-in for the JalreTec engine / load balancer admin server, for running and testing the console on this machine.
// A request as the handlers see it, and the answer they give back.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EngineServer
{
    internal sealed class Exchange
    {
        public string Method;
        public string Path;
        public string RawUrl;
        public NameValueCollection Query;
        public byte[] Body;
        public string ContentType;
        public IPAddress RemoteAddress;
        public NameValueCollection Headers;

        public static Exchange From(HttpListenerRequest request)
        {
            var x = new Exchange();
            x.Method = request.HttpMethod.ToUpperInvariant();
            x.RawUrl = request.RawUrl;
            int q = x.RawUrl.IndexOf('?');
            string rawPath = q < 0 ? x.RawUrl : x.RawUrl.Substring(0, q);
            x.Path = Uri.UnescapeDataString(rawPath);
            x.Query = HttpUtility.ParseQueryString(q < 0 ? string.Empty : x.RawUrl.Substring(q + 1));
            x.ContentType = request.ContentType;
            x.RemoteAddress = request.RemoteEndPoint.Address;
            x.Headers = request.Headers;
            using (var ms = new MemoryStream())
            {
                if (request.HasEntityBody)
                {
                    request.InputStream.CopyTo(ms);
                }
                x.Body = ms.ToArray();
            }
            return x;
        }

        public string BodyText
        {
            get { return Encoding.UTF8.GetString(Body); }
        }

        public string Q(string name)
        {
            return Query[name];
        }
    }

    internal sealed class Reply
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body = new byte[0];
        public readonly List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
        public string Server;
        public bool ExitAfter;
        // Sent without a Content-Length, as a body streamed while it is made.
        public bool Chunked;

        public static Reply Text(int status, string text)
        {
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(text) };
        }

        public static Reply Ok()
        {
            return Text(200, "OK");
        }

        public static Reply NotFound(string path)
        {
            return Text(404, "Not found: " + path);
        }

        public static Reply Json(JToken token)
        {
            return new Reply
            {
                ContentType = "application/json; charset=utf-8",
                Body = Encoding.UTF8.GetBytes(token.ToString(Formatting.Indented))
            };
        }

        public static Reply Bytes(string contentType, byte[] data)
        {
            return new Reply { ContentType = contentType, Body = data };
        }

        public Reply With(string header, string value)
        {
            Headers.Add(new KeyValuePair<string, string>(header, value));
            return this;
        }

        public void WriteTo(HttpListenerResponse response, string server, bool headOnly)
        {
            response.StatusCode = Status;
            response.Headers.Set("Server", Server ?? server);
            response.ContentType = ContentType;
            foreach (var h in Headers)
            {
                response.AddHeader(h.Key, h.Value);
            }
            if (Chunked)
            {
                response.SendChunked = true;
            }
            else
            {
                response.ContentLength64 = Body.Length;
            }
            if (!headOnly)
            {
                response.OutputStream.Write(Body, 0, Body.Length);
            }
            response.Close();
        }
    }
}
