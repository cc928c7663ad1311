// Stand-in for MMC 3.0's Microsoft.ManagementConsole, written for running the snap-in on this machine.

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// One registered snap-in: a line "assembly path TAB type name TAB display name" of the registration file.
    /// </summary>
    internal sealed class RegisteredSnapIn
    {
        public string AssemblyPath { get; set; }

        public string TypeName { get; set; }

        public string DisplayName { get; set; }
    }

    /// <summary>
    /// The stand-in's registration file, which takes the place of MMC's registry keys.
    /// Path: $MMC_STANDIN_REGISTRY if set, else ~/.mmc-standin/snapins.txt.
    /// </summary>
    internal static class Registration
    {
        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("MMC_STANDIN_REGISTRY");
                if (!string.IsNullOrEmpty(path))
                {
                    return path;
                }

                string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                return Path.Combine(Path.Combine(home, ".mmc-standin"), "snapins.txt");
            }
        }

        public static List<RegisteredSnapIn> Read()
        {
            List<RegisteredSnapIn> result = new List<RegisteredSnapIn>();
            string path = FilePath;
            if (!File.Exists(path))
            {
                return result;
            }

            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length < 2 || parts[0].Length == 0 || parts[1].Length == 0)
                {
                    continue;
                }

                RegisteredSnapIn entry = new RegisteredSnapIn();
                entry.AssemblyPath = parts[0];
                entry.TypeName = parts[1];
                entry.DisplayName = parts.Length > 2 ? parts[2] : parts[1];
                result.Add(entry);
            }

            return result;
        }

        /// <summary>Adds or replaces (by type name) the given entries.</summary>
        public static void Add(IList<RegisteredSnapIn> entries)
        {
            List<RegisteredSnapIn> all = Read();
            foreach (RegisteredSnapIn entry in entries)
            {
                all.RemoveAll(e => e.TypeName == entry.TypeName);
                all.Add(entry);
            }

            Write(all);
        }

        /// <summary>Removes the entries with the given type names.</summary>
        public static void Remove(ICollection<string> typeNames)
        {
            List<RegisteredSnapIn> all = Read();
            all.RemoveAll(e => typeNames.Contains(e.TypeName));
            Write(all);
        }

        private static void Write(List<RegisteredSnapIn> entries)
        {
            string path = FilePath;
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(directory);

            StringBuilder text = new StringBuilder();
            foreach (RegisteredSnapIn entry in entries)
            {
                text.Append(Clean(entry.AssemblyPath)).Append('\t')
                    .Append(Clean(entry.TypeName)).Append('\t')
                    .Append(Clean(entry.DisplayName)).Append('\n');
            }

            File.WriteAllText(path, text.ToString(), new UTF8Encoding(false));
        }

        private static string Clean(string value)
        {
            return (value ?? string.Empty).Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }
    }
}
