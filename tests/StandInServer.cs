using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The tests share the UI message loop and the stand-in servers' ports: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welravo.JalreTec.ManagementConsole.Tests
{
    /// <summary>
    /// Starts the stand-in engine server (stubs/EngineServer) on a free loopback port for one
    /// test class, and the ServerData that reaches it.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly Process process;

        public StandInServer() : this("engine") { }

        public StandInServer(string mode, string kind = "gui", bool secure = false)
        {
            Port = FreePort();
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "../../../../stubs/EngineServer/bin/Debug/net48/EngineServer.exe"));
            var info = new ProcessStartInfo("mono", string.Format("\"{0}\" --port {1} --mode {2} --kind {3}{4}",
                exe, Port, mode, kind, secure ? " --secure" : ""))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            process = Process.Start(info);
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("listening on"))
            {
            }
            // Keep reading so that the server never blocks on a full pipe.
            new Thread(() => { while (process.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }

        internal ServerData NewServerData(string name = "Test server", bool secure = false)
        {
            return new ServerData
            {
                Name = name,
                Hostname = "127.0.0.1",
                Port = Port.ToString(),
                Secure = secure,
                Username = "admin",
                Password = "secret"
            };
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
            process.WaitForExit(5000);
        }
    }
}
