// Stand-in for the JalreTec engine / load balancer admin server, for running and testing the console on this machine.
// Log events sent to registered log viewers over TCP.
// Frame: 4-byte big-endian length L, then L bytes of UTF-8 JSON
// {"level":int,"logger":"...","thread":"...","message":"...","time":ms since Unix epoch UTC,"file":"...","line":int}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EngineServer
{
    internal sealed class LogEvent
    {
        public int Level;
        public string Logger;
        public string Message;
        public DateTime Time = DateTime.UtcNow;
        public int Line;
    }

    internal static class LogEventWriter
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static byte[] Frame(LogEvent e)
        {
            var json = new JObject
            {
                ["level"] = e.Level,
                ["logger"] = e.Logger,
                ["thread"] = "admin-1",
                ["message"] = e.Message,
                ["time"] = (long)(e.Time - Epoch).TotalMilliseconds,
                ["file"] = "adminserver.cpp",
                ["line"] = e.Line
            };
            byte[] payload = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            byte[] frame = new byte[4 + payload.Length];
            frame[0] = (byte)(payload.Length >> 24);
            frame[1] = (byte)(payload.Length >> 16);
            frame[2] = (byte)(payload.Length >> 8);
            frame[3] = (byte)payload.Length;
            Buffer.BlockCopy(payload, 0, frame, 4, payload.Length);
            return frame;
        }

        public static void Write(Stream stream, LogEvent e)
        {
            byte[] frame = Frame(e);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }
    }

    // The registered viewers of one engine and the start-up lines it kept.
    internal sealed class LogViewers
    {
        private readonly Dictionary<string, TcpClient> viewers = new Dictionary<string, TcpClient>();
        private readonly List<LogEvent> startup = new List<LogEvent>();
        private readonly Func<string, int> threshold;

        public LogViewers(Func<string, int> threshold)
        {
            this.threshold = threshold;
        }

        public int Count
        {
            get { return viewers.Count; }
        }

        public void Startup(string message)
        {
            var e = new LogEvent { Level = Levels.Info, Logger = "jalretec.admin", Message = message, Line = 57 };
            startup.Add(e);
            Emit(e);
        }

        public void Emit(int level, string logger, string message, int line)
        {
            Emit(new LogEvent { Level = level, Logger = logger, Message = message, Line = line });
        }

        private void Emit(LogEvent e)
        {
            if (e.Level < threshold(e.Logger))
            {
                return;
            }
            foreach (var name in new List<string>(viewers.Keys))
            {
                if (!Send(viewers[name], e))
                {
                    Remove(name);
                }
            }
        }

        // Connects to the viewer; null when that worked, else the reason.
        public string Add(string name, IPAddress address, int port)
        {
            var client = new TcpClient(address.AddressFamily);
            try
            {
                if (!client.ConnectAsync(address, port).Wait(3000))
                {
                    throw new IOException("timed out");
                }
            }
            catch (Exception ex)
            {
                client.Close();
                return "Cannot connect to log viewer " + name + " at " + address + ":" + port + ": " + (ex.InnerException ?? ex).Message;
            }
            client.NoDelay = true;
            client.SendTimeout = 3000;
            Remove(name);
            viewers[name] = client;
            foreach (var e in startup)
            {
                if (e.Level >= threshold(e.Logger) && !Send(client, e))
                {
                    Remove(name);
                    break;
                }
            }
            return null;
        }

        public bool Remove(string name)
        {
            TcpClient client;
            if (!viewers.TryGetValue(name, out client))
            {
                return false;
            }
            viewers.Remove(name);
            client.Close();
            return true;
        }

        public void Clear()
        {
            foreach (var name in new List<string>(viewers.Keys))
            {
                Remove(name);
            }
        }

        private static bool Send(TcpClient client, LogEvent e)
        {
            try
            {
                LogEventWriter.Write(client.GetStream(), e);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    internal static class Levels
    {
        public const int Inherit = -1;
        public const int Trace = 0;
        public const int Debug = 10000;
        public const int Info = 20000;
        public const int Warn = 30000;
        public const int Error = 40000;

        public static readonly string[] Names = { "INHERIT", "TRACE", "DEBUG", "INFO", "WARN", "ERROR", "FATAL", "OFF" };

        // -2 for an unknown name.
        public static int Value(string name)
        {
            int i = Array.IndexOf(Names, (name ?? string.Empty).ToUpperInvariant());
            return i < 0 ? -2 : i == 0 ? Inherit : (i - 1) * 10000;
        }
    }
}
