// Stand-in for the JalreTec engine / load balancer admin server, for running and testing the console on this machine.
// The load balancer: its own /admin/balancer endpoints, and engines of its kind in the same process as
// backends, reached with the X-Backend-Id header.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EngineServer
{
    internal sealed class Balancer
    {
        private sealed class Backend
        {
            public long Id;
            public string Eid;
            public Engine Engine;
            public long BytesReceived;
            public long BytesSent;
        }

        private readonly string dataDir;
        private readonly string kind;
        private readonly int port;
        private readonly JObject data;
        private readonly DateTime started = DateTime.UtcNow;
        private readonly SortedDictionary<long, Backend> backends = new SortedDictionary<long, Backend>();
        private readonly List<JObject> connections;
        private readonly JObject stats;
        private long nextId = 1;

        public Balancer(string dataDir, string kind, int port, int count)
        {
            this.dataDir = dataDir;
            this.kind = kind;
            this.port = port;
            data = (JObject)Data.Json(dataDir, "balancer.json");
            stats = (JObject)data["stats"];
            connections = data["connections"].Cast<JObject>().ToList();
            for (int i = 0; i < count; i++)
            {
                long id = nextId++;
                Start(id, "engine-" + id);
            }
        }

        public string ServerName
        {
            get { return Data.Product(kind) + " Load Balancer/9.2"; }
        }

        private IEnumerable<Backend> Running
        {
            get { return backends.Values.Where(b => b.Engine.Running); }
        }

        private Backend Start(long id, string eid)
        {
            var b = new Backend { Id = id, Eid = eid };
            b.Engine = new Engine(dataDir, kind, port + (int)b.Id, "-" + b.Id);
            backends[b.Id] = b;
            return b;
        }

        private void Count(string counter, long by)
        {
            stats[counter] = (long)stats[counter] + by;
        }

        public Reply Handle(Exchange x)
        {
            long size = x.Method.Length + x.RawUrl.Length + x.Body.Length;
            Count("requests", 1);
            Count("connections_total", 1);
            Count("bytes_received", size);
            Reply r;
            string header = x.Headers["X-Backend-Id"];
            if (header != null)
            {
                r = Forward(x, header.Trim(), size);
            }
            else
            {
                try
                {
                    r = Route(x) ?? Reply.NotFound(x.Path);
                }
                catch (Exception ex)
                {
                    r = Reply.Text(500, "Internal error: " + ex.Message);
                }
            }
            Count("bytes_sent", r.Body.Length);
            return r;
        }

        private Reply Forward(Exchange x, string header, long size)
        {
            long id;
            Backend b;
            if (!long.TryParse(header, out id) || !backends.TryGetValue(id, out b) || !b.Engine.Running)
            {
                return Reply.Text(503, "Backend " + header + " is not running");
            }
            b.BytesReceived += size;
            Reply r = b.Engine.Handle(x);
            b.BytesSent += r.Body.Length;
            r.ExitAfter = false;
            r.Server = b.Engine.ServerName;
            return r;
        }

        private Reply Route(Exchange x)
        {
            switch (x.Method + " " + x.Path)
            {
                case "GET /admin/engine/status":
                    return Reply.Json(new JObject { ["status"] = "running" });
                case "GET /admin/balancer/status":
                    return Reply.Json(data["status"]);
                case "GET /admin/balancer/stats":
                    return Reply.Json(Stats());
                case "POST /admin/balancer/stats/reset":
                    foreach (var p in stats.Properties())
                    {
                        p.Value = 0L;
                    }
                    return Reply.Ok();
                case "GET /admin/balancer/sessions":
                    return Reply.Json(new JObject
                    {
                        ["sessions"] = new JArray(Running.SelectMany(b => b.Engine.Sessions.Select(s => new JObject
                        {
                            ["id"] = s["id"],
                            ["backend_id"] = b.Id,
                            ["eid"] = b.Eid,
                            ["client_address"] = s["client_ip"],
                            ["start_time"] = s["start_time"]
                        })))
                    });
                case "GET /admin/balancer/sessions/table":
                    var rows = Running.SelectMany(b => b.Engine.SessionRows().Cast<JArray>().Select(row =>
                    {
                        row.AddFirst(b.Id.ToString());
                        return row;
                    }));
                    return Reply.Json(new JObject
                    {
                        ["columns"] = new JArray("Backend", "ID", "User", "Client IP", "Device", "Package", "Screen", "Start time"),
                        ["rows"] = new JArray(rows)
                    });
                case "GET /admin/balancer/info":
                    Backend first = Running.FirstOrDefault();
                    return Reply.Json(new JObject
                    {
                        ["configuration"] = data["configuration"],
                        ["thirdpartylist"] = data["thirdpartylist"],
                        ["backend_info"] = first == null ? null : first.Engine.Status()
                    });
                case "GET /admin/balancer/backends":
                    return x.Q("id") == null
                        ? Reply.Json(new JObject { ["backends"] = new JArray(Running.Select(Json)) })
                        : WithBackend(x, true, b => Reply.Json(new JObject { ["backend"] = Json(b) }));
                case "POST /admin/balancer/backends/start":
                    string eid = x.Q("eid");
                    if (string.IsNullOrEmpty(eid) || Running.Any(b => b.Eid == eid))
                    {
                        return Reply.Text(400, string.IsNullOrEmpty(eid) ? "Missing eid" : "Backend " + eid + " is already running");
                    }
                    return Reply.Json(new JObject { ["backend"] = Json(Start(nextId++, eid)) });
                case "POST /admin/balancer/backends/stop":
                    return WithBackend(x, false, b =>
                    {
                        b.Engine.Stop();
                        backends.Remove(b.Id);
                        return Reply.Ok();
                    });
                case "POST /admin/balancer/backends/restart":
                    return WithBackend(x, false, b =>
                    {
                        b.Engine.Stop();
                        Start(b.Id, b.Eid);
                        return Reply.Ok();
                    });
                case "GET /admin/balancer/connections":
                    return Reply.Json(new JObject { ["connections"] = Connections() });
                case "POST /admin/balancer/connections/stop":
                    return StopConnection(x.Q("id"));
                case "GET /admin/balancer/support":
                    return Reply.Bytes("application/zip", Data.Zip(
                        Data.Entry("status.json", data["status"].ToString()),
                        Data.Entry("stats.json", Stats().ToString()),
                        Data.Entry("backends.json", new JArray(Running.Select(Json)).ToString()),
                        Data.Entry("connections.json", Connections().ToString())))
                        .With("Content-Disposition", "attachment; filename=balancer_support.zip");
                case "POST /admin/balancer/stop":
                    foreach (var b in backends.Values)
                    {
                        b.Engine.Stop();
                    }
                    return new Reply { Body = System.Text.Encoding.UTF8.GetBytes("Stopping"), ExitAfter = true };
            }
            return null;
        }

        private JObject Stats()
        {
            var s = (JObject)stats.DeepClone();
            s["connections_current"] = connections.Count + Running.Count();
            s["uptime"] = Data.SecondsSince(started);
            return s;
        }

        private JObject Json(Backend b)
        {
            return new JObject
            {
                ["id"] = b.Id,
                ["eid"] = b.Eid,
                ["type"] = kind,
                ["address"] = "127.0.0.1:" + (port + b.Id),
                ["bytes_received"] = b.BytesReceived,
                ["bytes_sent"] = b.BytesSent,
                ["clients"] = b.Engine.Sessions.Count
            };
        }

        // runningOnly: 404 also for a backend that was stopped through its own engine endpoint.
        private Reply WithBackend(Exchange x, bool runningOnly, Func<Backend, Reply> answer)
        {
            long id;
            Backend b;
            if (!long.TryParse(x.Q("id"), out id))
            {
                return Reply.Text(400, "Bad backend id " + x.Q("id"));
            }
            if (!backends.TryGetValue(id, out b) || (runningOnly && !b.Engine.Running))
            {
                return Reply.Text(404, runningOnly ? "Backend " + id + " is not running" : "Unknown backend " + id);
            }
            return answer(b);
        }

        // The client connections, then one backend connection (id 100 + backend id) per running backend.
        private JArray Connections()
        {
            var list = new JArray(connections);
            foreach (var b in Running)
            {
                list.Add(new JObject
                {
                    ["id"] = 100 + b.Id,
                    ["remote_address"] = "127.0.0.1:" + (port + b.Id),
                    ["type"] = "backend",
                    ["bytes_received"] = b.BytesSent,
                    ["bytes_sent"] = b.BytesReceived
                });
            }
            return list;
        }

        private Reply StopConnection(string text)
        {
            long id;
            if (!long.TryParse(text, out id))
            {
                return Reply.Text(400, "Bad connection id " + text);
            }
            JObject c = connections.FirstOrDefault(e => (long)e["id"] == id);
            if (c != null)
            {
                connections.Remove(c);
                return Reply.Ok();
            }
            if (Running.Any(b => 100 + b.Id == id))
            {
                return Reply.Text(400, "Connection " + id + " is a backend connection; stop the backend instead");
            }
            return Reply.Text(404, "Unknown connection " + id);
        }
    }
}
