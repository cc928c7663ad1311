// Stand-in for the JalreTec engine / load balancer admin server, for running and testing the console on this machine.
// The engine's files store, packages, and TIP (session recording) endpoints.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace EngineServer
{
    internal sealed partial class Engine
    {
        private readonly HashSet<string> recording = new HashSet<string>();
        private Dictionary<string, StoredFile> files;
        private Dictionary<string, StoredFile> recordings;
        private List<JObject> packages;

        private void LoadStore()
        {
            files = Data.Folder(dataDir, "files", false);
            recordings = Data.Folder(dataDir, "recordings", true);
            packages = Data.Json(dataDir, "packages.json").Cast<JObject>().ToList();
        }

        private Reply Files(Exchange x, string path)
        {
            StoredFile f;
            files.TryGetValue(path, out f);
            if (x.Method == "GET" || x.Method == "HEAD")
            {
                if (f == null)
                {
                    return Reply.Text(404, "File not found: " + path);
                }
                return Reply.Bytes(f.ContentType, f.Data).With("Last-Modified", f.Modified.ToString("R"));
            }
            if (x.Method != "PUT" || path.Length == 0)
            {
                return null;
            }
            DateTime now = DateTime.UtcNow;
            files[path] = new StoredFile
            {
                Data = x.Body,
                ContentType = string.IsNullOrEmpty(x.ContentType) ? "application/octet-stream" : x.ContentType,
                Created = f == null ? now : f.Created,
                Modified = now
            };
            if (path.StartsWith("packages/", StringComparison.Ordinal) && path.EndsWith(".pkg", StringComparison.Ordinal)
                && !packages.Any(p => (string)p["filename"] == path))
            {
                packages.Add(new JObject
                {
                    ["id"] = packages.Count == 0 ? 1 : packages.Max(p => (int)p["id"]) + 1,
                    ["filename"] = path,
                    ["description"] = "Uploaded " + path.Substring("packages/".Length),
                    ["version"] = "1.0",
                    ["screens"] = 0
                });
            }
            return Reply.Text(f == null ? 201 : 200, (f == null ? "Created " : "Replaced ") + path);
        }

        private Reply TipAndPackages(Exchange x)
        {
            switch (x.Method + " " + x.Path)
            {
                case "GET /admin/log/tip/get":
                    return WithSession(x, "TIP data", TipZip);
                case "GET /admin/log/tip/status":
                    return Reply.Json(new JObject
                    {
                        ["mode"] = "on-demand",
                        ["sessions"] = new JArray(sessions.Select(s => new JObject { ["id"] = s["id"], ["recording"] = recording.Contains((string)s["id"]) }))
                    });
                case "PUT /admin/log/userlog/config":
                    return WithSession(x, "user log config", s => UserlogConfig(x, (string)s["id"]));
                case "GET /admin/log/tip/recordings":
                    return Recordings(x);
                case "PUT /admin/log/tip/recordings":
                    string name = x.Q("delete");
                    if (name == null)
                    {
                        return Reply.Text(400, "Missing delete=<filename>");
                    }
                    return recordings.Remove(name) ? Reply.Ok() : Reply.Text(404, "Unknown recording " + name);
                case "GET /admin/packages":
                    return Reply.Json(new JObject
                    {
                        ["packages"] = new JArray(packages.Select(p => new JObject { ["id"] = p["id"], ["filename"] = p["filename"], ["description"] = p["description"] }))
                    });
                case "GET /admin/packages/info":
                    return PackageInfo(x.Q("id"));
            }
            return null;
        }

        private Reply TipZip(JObject s)
        {
            string id = (string)s["id"];
            var log = new StringBuilder();
            log.AppendLine(s["start_time"] + " session " + id + " started for " + s["user_name"] + " from " + s["client_ip"]);
            log.AppendLine(s["start_time"] + " package " + s["current_package"] + " loaded");
            log.AppendLine(s["last_activity"] + " screen " + s["current_screen"] + " shown");
            log.AppendLine("recording: " + (recording.Contains(id) ? "on" : "off"));
            byte[] zip = Data.Zip(
                Data.Entry("screen.xml", screens[id]),
                Data.Entry("session.log", log.ToString()),
                Data.Entry("info.json", s.ToString()));
            var reply = Reply.Bytes("application/zip", zip).With("Content-Disposition", "attachment; filename=tip_" + id + ".zip");
            reply.Chunked = true;
            return reply;
        }

        private Reply UserlogConfig(Exchange x, string id)
        {
            int interval;
            if (x.Q("interval") != null && !int.TryParse(x.Q("interval"), out interval))
            {
                return Reply.Text(400, "Bad interval " + x.Q("interval"));
            }
            if (x.Q("enable") == "1")
            {
                recording.Add(id);
            }
            else if (x.Q("disable") == "1")
            {
                recording.Remove(id);
            }
            return Reply.Ok();
        }

        private Reply Recordings(Exchange x)
        {
            if (x.Q("list") != null)
            {
                return Reply.Json(new JArray(recordings.OrderBy(r => r.Key).Select(r => new JObject
                {
                    ["filename"] = r.Key,
                    ["size"] = r.Value.Data.Length,
                    ["created"] = Data.Stamp(r.Value.Created),
                    ["last_modified"] = Data.Stamp(r.Value.Modified)
                })));
            }
            string name = x.Q("download");
            if (name == null)
            {
                return Reply.Text(400, "Use list=1 or download=<filename>");
            }
            StoredFile f;
            if (!recordings.TryGetValue(name, out f))
            {
                return Reply.Text(404, "Unknown recording " + name);
            }
            return Reply.Bytes("application/zip", f.Data);
        }

        private Reply PackageInfo(string id)
        {
            JObject p = packages.FirstOrDefault(e => (string)e["id"] == id);
            if (p == null)
            {
                return Reply.Text(404, "Unknown package " + id);
            }
            StoredFile f;
            files.TryGetValue((string)p["filename"], out f);
            return Reply.Json(new JObject
            {
                ["id"] = p["id"],
                ["filename"] = p["filename"],
                ["description"] = p["description"],
                ["version"] = p["version"],
                ["size"] = f == null ? 0 : f.Data.Length,
                ["last_modified"] = f == null ? string.Empty : Data.Stamp(f.Modified),
                ["screens"] = p["screens"]
            });
        }
    }
}
