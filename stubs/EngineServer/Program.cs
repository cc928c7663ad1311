// Stand-in for the JalreTec engine / load balancer admin server, for running and testing the console on this machine.
// Command line, the HttpListener loop on 127.0.0.1, Basic authentication and the request log.
// EngineServer.exe --port N [--mode engine|balancer] [--kind gui|web|mobile|gateway] [--data DIR] [--secure] [--backends K]
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace EngineServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = 0;
            int backends = 2;
            string mode = "engine";
            string kind = "gui";
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            bool secure = false;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--port": port = int.Parse(args[++i]); break;
                        case "--mode": mode = args[++i]; break;
                        case "--kind": kind = args[++i]; break;
                        case "--data": data = args[++i]; break;
                        case "--backends": backends = int.Parse(args[++i]); break;
                        case "--secure": secure = true; break;
                        default: throw new ArgumentException("unknown option " + args[i]);
                    }
                }
                if (port < 1 || port > 65535 || (mode != "engine" && mode != "balancer")
                    || Array.IndexOf(new[] { "gui", "web", "mobile", "gateway" }, kind) < 0)
                {
                    throw new ArgumentException("bad or missing option value");
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("EngineServer: " + ex.Message);
                Console.Error.WriteLine("usage: EngineServer.exe --port N [--mode engine|balancer] [--kind gui|web|mobile|gateway] [--data DIR] [--secure] [--backends K]");
                return 2;
            }

            JObject settings = (JObject)Data.Json(data, "settings.json");
            string credentials = settings["username"] + ":" + settings["password"];
            Func<Exchange, Reply> handle;
            string serverName;
            if (mode == "balancer")
            {
                var balancer = new Balancer(data, kind, port, backends);
                handle = balancer.Handle;
                serverName = balancer.ServerName;
            }
            else
            {
                var engine = new Engine(data, kind, port, string.Empty);
                handle = engine.Handle;
                serverName = engine.ServerName;
            }
            if (secure)
            {
                SelfSignedCertificate.Install(port);
            }

            string scheme = secure ? "https" : "http";
            var listener = new HttpListener();
            listener.Prefixes.Add(scheme + "://127.0.0.1:" + port + "/");
            listener.Prefixes.Add(scheme + "://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("listening on {0}://127.0.0.1:{1} ({2}, {3})", scheme, port, mode, kind);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                Reply reply;
                try
                {
                    reply = Authorized(request.Headers["Authorization"], credentials)
                        ? handle(Exchange.From(request))
                        : Reply.Text(401, "Authentication required").With("WWW-Authenticate", "Basic realm=\"JalreTec\"");
                }
                catch (Exception ex)
                {
                    reply = Reply.Text(500, "Internal error: " + ex.Message);
                }
                try
                {
                    reply.WriteTo(context.Response, serverName, request.HttpMethod == "HEAD");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("could not send the answer: " + ex.Message);
                }
                Console.WriteLine("{0} {1} -> {2}", request.HttpMethod, request.RawUrl, reply.Status);
                if (reply.ExitAfter)
                {
                    listener.Close();
                    Console.WriteLine("stopped");
                    Environment.Exit(0);
                }
            }
        }

        private static bool Authorized(string header, string credentials)
        {
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())) == credentials;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
