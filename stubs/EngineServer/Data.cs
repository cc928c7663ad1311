// Stand-in for the JalreTec engine / load balancer admin server, for running and testing the console on this machine.
// Reading the shipped data folder, and small helpers shared by the engine and the balancer.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json.Linq;

namespace EngineServer
{
    internal sealed class StoredFile
    {
        public byte[] Data;
        public string ContentType;
        public DateTime Created;
        public DateTime Modified;
    }

    internal static class Data
    {
        public static JToken Json(string dir, string name)
        {
            var settings = new JsonLoadSettings { CommentHandling = CommentHandling.Ignore };
            return JToken.Parse(File.ReadAllText(Path.Combine(dir, name)), settings);
        }

        public static string Text(string dir, string name)
        {
            return File.ReadAllText(Path.Combine(dir, name));
        }

        // Every file under dir/folder, keyed by "folder/relative/path" or, with prefix false, "relative/path".
        public static Dictionary<string, StoredFile> Folder(string dir, string folder, bool prefix)
        {
            var result = new Dictionary<string, StoredFile>(StringComparer.Ordinal);
            string root = Path.Combine(dir, folder);
            foreach (string path in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                string rel = path.Substring(root.Length).TrimStart('/', '\\').Replace('\\', '/');
                DateTime modified = File.GetLastWriteTimeUtc(path);
                result[prefix ? folder + "/" + rel : rel] = new StoredFile
                {
                    Data = File.ReadAllBytes(path),
                    ContentType = "application/octet-stream",
                    Created = modified,
                    Modified = modified
                };
            }
            return result;
        }

        public static byte[] Zip(params KeyValuePair<string, string>[] entries)
        {
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (var e in entries)
                    {
                        using (var s = zip.CreateEntry(e.Key).Open())
                        {
                            byte[] b = Encoding.UTF8.GetBytes(e.Value);
                            s.Write(b, 0, b.Length);
                        }
                    }
                }
                return ms.ToArray();
            }
        }

        public static KeyValuePair<string, string> Entry(string name, string text)
        {
            return new KeyValuePair<string, string>(name, text);
        }

        public static string Stamp(DateTime utc)
        {
            return utc.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static long SecondsSince(DateTime utc)
        {
            return (long)(DateTime.UtcNow - utc).TotalSeconds;
        }

        // The engine product name for a --kind value.
        public static string Product(string kind)
        {
            switch (kind)
            {
                case "web": return "JalreTec Web UI Engine";
                case "mobile": return "JalreTec Mobile Engine";
                case "gateway": return "JalreTec Integration Gateway";
                default: return "JalreTec GUI Engine";
            }
        }
    }
}
