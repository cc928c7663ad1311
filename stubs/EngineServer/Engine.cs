// Stand-in for the JalreTec engine / load balancer admin server, for running and testing the console on this machine.
// One engine's state and its /admin endpoints: status, statistics, ini, properties, licensing,
// monitor levels, log viewers, sessions, support data. Files, packages and TIP are in Engine.Files.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace EngineServer
{
    internal sealed partial class Engine
    {
        private readonly string dataDir;
        private readonly string kind;
        private readonly string idSuffix;
        private readonly JObject status;
        private readonly JObject licensing;
        private readonly List<JObject> levels;
        private readonly string rootDefault;
        private readonly LogViewers viewers;
        private DateTime started;
        private DateTime statsStart;
        private JObject statistics;
        private string ini;
        private string properties;
        private List<JObject> sessions;
        private Dictionary<string, string> screens;
        private byte[] supportZip;

        public bool Running = true;

        // idSuffix is appended to the session ids (used by the balancer so that its backends' ids differ).
        public Engine(string dataDir, string kind, int adminPort, string idSuffix)
        {
            this.dataDir = dataDir;
            this.kind = kind;
            this.idSuffix = idSuffix;
            status = (JObject)Data.Json(dataDir, "status.json");
            licensing = (JObject)Data.Json(dataDir, "licensing.json");
            levels = Data.Json(dataDir, "monitor_levels.json").Cast<JObject>().ToList();
            rootDefault = (string)levels.First(l => (string)l["name"] == "root")["level"];
            ini = Data.Text(dataDir, "engine.ini");
            properties = Data.Text(dataDir, "jalretec.properties");
            LoadStore();
            viewers = new LogViewers(Threshold);
            Reset();
            JToken active = licensing["license_files"].FirstOrDefault(l => (bool)l["active"]);
            viewers.Startup(Product + " 9.2 started");
            viewers.Startup("admin server listening on port " + adminPort);
            viewers.Startup("loaded " + packages.Count + " packages");
            viewers.Startup("licence file " + (active == null ? "(none)" : (string)active["filename"]) + " is active");
        }

        public string Product
        {
            get { return Data.Product(kind); }
        }

        public string ServerName
        {
            get { return Product + "/9.2"; }
        }

        public List<JObject> Sessions
        {
            get { return sessions; }
        }

        public void Stop()
        {
            Running = false;
            viewers.Clear();
        }

        // Statistics, sessions and TIP recording flags back to their start state.
        private void Reset()
        {
            started = statsStart = DateTime.UtcNow;
            statistics = (JObject)status["Statistics"].DeepClone();
            sessions = new List<JObject>();
            screens = new Dictionary<string, string>();
            recording.Clear();
            foreach (JObject s in Data.Json(dataDir, "sessions.json"))
            {
                string id = (string)s["id"] + idSuffix;
                s["id"] = id;
                screens[id] = Data.Text(dataDir, (string)s["screen_file"]);
                s.Remove("screen_file");
                sessions.Add(s);
            }
        }

        public Reply Handle(Exchange x)
        {
            statistics["TotConnections"] = (long)statistics["TotConnections"] + 1;
            Reply r;
            try
            {
                r = Route(x) ?? Reply.NotFound(x.Path);
            }
            catch (Exception ex)
            {
                r = Reply.Text(500, "Internal error: " + ex.Message);
            }
            int level = r.Status >= 500 ? Levels.Error : r.Status >= 400 ? Levels.Warn : Levels.Debug;
            viewers.Emit(level, "jalretec.admin", x.Method + " " + x.RawUrl + " -> " + r.Status, 112);
            return r;
        }

        private Reply Route(Exchange x)
        {
            if (x.Path.StartsWith("/admin/files/", StringComparison.Ordinal))
            {
                return Files(x, x.Path.Substring("/admin/files/".Length));
            }
            switch (x.Method + " " + x.Path)
            {
                case "GET /admin/engine/status":
                    return Reply.Json(new JObject { ["status"] = "running" });
                case "PUT /admin/engine/stop":
                    Stop();
                    return new Reply { Body = Encoding.UTF8.GetBytes("Stopping"), ExitAfter = true };
                case "PUT /admin/engine/restart":
                    Reset();
                    return Reply.Ok();
                case "GET /admin/engine/ini":
                    return Reply.Text(200, ini);
                case "PUT /admin/engine/ini":
                    ini = x.BodyText;
                    return Reply.Ok();
                case "GET /admin/log/status":
                    return Reply.Json(Status());
                case "PUT /admin/stats/reset":
                    foreach (var p in statistics.Properties())
                    {
                        p.Value = 0L;
                    }
                    statsStart = DateTime.UtcNow;
                    return Reply.Ok();
                case "GET /admin/log/troubleshoot":
                    return Reply.Text(200, Troubleshoot());
                case "GET /admin/support/meta":
                    return SupportMeta();
                case "GET /admin/support":
                    return Support();
                case "GET /admin/log/properties":
                    return Reply.Text(200, properties);
                case "POST /admin/log/properties":
                    properties = x.BodyText;
                    return Reply.Ok();
                case "GET /admin/licensing":
                    return Reply.Json(Licensing());
                case "GET /admin/log/levelvalues":
                    return Reply.Json(new JArray(Levels.Names.Select(n => new JObject { ["name"] = n, ["value"] = Levels.Value(n) })));
                case "GET /admin/log/monitor/level":
                    return Reply.Json(new JArray(levels));
                case "PUT /admin/log/monitor/level":
                    return SetLevel(x.Q("name"), x.Q("level"));
                case "POST /admin/log/viewer/add":
                    return AddViewer(x);
                case "DELETE /admin/log/viewer/remove":
                    return viewers.Remove(x.Q("name") ?? string.Empty) ? Reply.Ok() : Reply.Text(404, "Unknown log viewer " + x.Q("name"));
                case "GET /admin/sessions/table":
                    viewers.Emit(Levels.Trace, "jalretec.session", "session table requested (" + sessions.Count + " sessions)", 230);
                    return Reply.Json(new JObject { ["columns"] = new JArray("ID", "User", "Client IP", "Device", "Package", "Screen", "Start time"), ["rows"] = SessionRows() });
                case "GET /admin/sessions/info":
                    return WithSession(x, "info", s => Reply.Json(s));
                case "GET /admin/sessions/xml":
                    return WithSession(x, "screen XML", s => Reply.Bytes("text/xml; charset=utf-8", Encoding.UTF8.GetBytes(screens[(string)s["id"]])));
            }
            return TipAndPackages(x);
        }

        public JObject Status()
        {
            var s = (JObject)status.DeepClone();
            s["Product"] = Product;
            s["Packages"] = new JArray(packages.Select(p => new JObject
            {
                ["PackageName"] = System.IO.Path.GetFileNameWithoutExtension((string)p["filename"]),
                ["PackageId"] = p["id"]
            }));
            var st = (JObject)statistics.DeepClone();
            st["ElapsedTime"] = Data.SecondsSince(statsStart);
            s["Statistics"] = st;
            return s;
        }

        private JObject Licensing()
        {
            var l = (JObject)licensing.DeepClone();
            l["client_count"]["client_concurrent_now"] = sessions.Count;
            foreach (var f in l["license_files"])
            {
                f["product"] = Product;
            }
            return l;
        }

        private string Troubleshoot()
        {
            var sb = new StringBuilder();
            JToken active = licensing["license_files"].FirstOrDefault(l => (bool)l["active"]);
            sb.AppendLine("JalreTec troubleshooting report");
            sb.AppendLine("Generated: " + Data.Stamp(DateTime.UtcNow) + " UTC");
            sb.AppendLine("Product: " + Product + " (kind " + kind + ")");
            sb.AppendLine("Version: " + status["Version"] + " build " + status["Build"]);
            sb.AppendLine("Machine: " + status["MachineName"] + ", " + status["OS"]);
            sb.AppendLine("Uptime: " + Data.SecondsSince(started) + " seconds");
            sb.AppendLine("Sessions: " + sessions.Count);
            foreach (var s in sessions)
            {
                sb.AppendLine("  " + s["id"] + " " + s["user_name"] + " " + s["client_ip"] + " " + s["current_screen"]);
            }
            sb.AppendLine("Packages: " + packages.Count);
            sb.AppendLine("Licence: " + (active == null ? "none active" : active["filename"] + " active, expires " + active["expiration_date"]));
            sb.AppendLine("Monitor levels: " + string.Join(", ", levels.Select(l => l["name"] + "=" + l["level"])));
            sb.AppendLine("Log viewers: " + viewers.Count);
            return sb.ToString();
        }

        private byte[] SupportZip()
        {
            return Data.Zip(
                Data.Entry("status.json", Status().ToString()),
                Data.Entry("engine.ini", ini),
                Data.Entry("jalretec.properties", properties));
        }

        // The zip measured here is the one the next GET /admin/support sends.
        private Reply SupportMeta()
        {
            supportZip = SupportZip();
            string name = "support_" + kind + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip";
            return Reply.Json(new JObject { ["filename"] = name, ["size"] = supportZip.Length });
        }

        private Reply Support()
        {
            byte[] zip = supportZip ?? SupportZip();
            supportZip = null;
            return Reply.Bytes("application/zip", zip);
        }

        private Reply SetLevel(string name, string level)
        {
            JObject entry = levels.FirstOrDefault(l => (string)l["name"] == name);
            if (entry == null)
            {
                return Reply.Text(404, "Unknown logger " + name);
            }
            if (level == null)
            {
                if (name != "root")
                {
                    return Reply.Text(400, "Missing level");
                }
                level = rootDefault;
            }
            int value = Levels.Value(level);
            if (value == -2 || (name == "root" && value == Levels.Inherit))
            {
                return Reply.Text(400, "Unknown level " + level);
            }
            entry["level"] = level.ToUpperInvariant();
            return Reply.Ok();
        }

        // The effective level of a logger: its own, or root's when it inherits or is not listed.
        private int Threshold(string logger)
        {
            JObject entry = levels.FirstOrDefault(l => (string)l["name"] == logger);
            int value = entry == null ? Levels.Inherit : Levels.Value((string)entry["level"]);
            return value == Levels.Inherit ? Levels.Value((string)levels.First(l => (string)l["name"] == "root")["level"]) : value;
        }

        private Reply AddViewer(Exchange x)
        {
            string name = x.Q("name");
            int port;
            if (string.IsNullOrEmpty(name) || !int.TryParse(x.Q("port"), out port) || port < 1 || port > 65535)
            {
                return Reply.Text(400, "name and port (1-65535) are required");
            }
            string error = viewers.Add(name, x.RemoteAddress, port);
            return error == null ? Reply.Ok() : Reply.Text(500, error);
        }

        public JArray SessionRows()
        {
            return new JArray(sessions.Select(s => new JArray(
                s["id"], s["user_name"], s["client_ip"], s["device_name"], s["current_package"], s["current_screen"], s["start_time"])));
        }

        private Reply WithSession(Exchange x, string what, Func<JObject, Reply> answer)
        {
            string id = x.Q("id");
            JObject s = sessions.FirstOrDefault(e => (string)e["id"] == id);
            if (s == null)
            {
                return Reply.Text(404, "Unknown session " + id);
            }
            viewers.Emit(Levels.Trace, "jalretec.session", "session " + id + ": " + what + " requested", 230);
            return answer(s);
        }
    }
}
