using System.Collections.Generic;
using System.ComponentModel;
using Welravo.JalreTec.ManagementConsole.RestApi;
using System.Net;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Engine;
using System.Net.NetworkInformation;
using System.Management;
using System.Text.RegularExpressions;
using System.Linq;
using System.Text;
using System.Collections;
using System.IO;
using System;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.Root.Discover
{
    /// <summary>
    /// Finds engines running on this machine that are not already in the known server list, reads
    /// their console credentials and keeps those that answer.
    /// </summary>
    public class DiscoverLegauiteEngines
    {
        // known process names that can be JalreTec server processes
        static Dictionary<string, string> knownProcessNames = new Dictionary<string, string>() {
            { "legasrv", "GUI engine" },
            { "legaweb", "Web UI engine" },
            { "legamob", "Mobile engine" },
            { "legab",   "Load balancer" },
            { "legagw",  "Gateway" },
        };

        // known localhost names
        static List<string> localHostNames = new List<string>() { 
            "localhost","127.0.0.1","0.0.0.0","::1","::",
        };

        // known server data
        static IList<ServerData> knownServers;

        // servers found by the discovery process
        internal static IEnumerable<ServerData> DiscoveredServers { get; private set; }
        // list of the discovered servers
        static List<ServerData> discoveredServers = new List<ServerData>();
        /// <summary>
        /// Captures the value after -y, either a quoted string with its quotes or an unquoted run,
        /// ending at whitespace or end of line.
        /// </summary>
        private static Regex consoleArgumentMatcher = new Regex(@"\-y(""[^""]*""|[^""\s]+)(\s+|$)", RegexOptions.IgnoreCase);
        static List<string> consoleIniFolders = new List<string>() {
            System.Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData),
            System.Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData),
            System.Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData),
        };

        // discover completion event handler
        public static RunWorkerCompletedEventHandler DiscoverCompleted;

        // worker function that does the actual discovery work
        internal static void Discover(IList<ServerData> serversKnown, bool async)
        {
            // The public property points at the same list that each run clears and refills, so
            // readers see the list being rebuilt.
            DiscoveredServers = discoveredServers;
            knownServers = serversKnown;
            if (async)
            {
                // call discovery in a dedicate background worker thread 
                var wrk = new BackgroundWorker();
                wrk.DoWork += DiscoverNew;
                // The completion handler is whatever is assigned at this moment; later assignments
                // do not affect a worker already started.
                wrk.RunWorkerCompleted += DiscoverCompleted;
                wrk.RunWorkerAsync(); 
            }
            else 
            {
                // sync directly call the discovery function
                DiscoverNew(null, null);
                // In the synchronous path both arguments are null, so the completion handler must
                // not rely on them, and it must be assigned or this throws.
                DiscoverCompleted(null, null);
            }
        }

        /// <summary>
        /// Managed process instance.
        /// </summary>
        private struct TcpRowEx    // TcpRow with command-line arguments
        {
            public TcpRow Row;
            public string CommandLine;
            public string User;
            public string Password;
            public string ConsoleIni;
        }

        private static void DiscoverNew(Object sender, DoWorkEventArgs e)
        {
            // Results of a previous run are dropped before the new scan starts.
            discoveredServers.Clear();
            // obtaining: open TCP ports from known engines
            var ourServers = knownServers.Where(x => localHostNames.Contains(x.Hostname));
            // Every known local server must have a numeric Port, or Int32.Parse throws here.
            var ourPorts = ourServers.Select(x => Int32.Parse(x.Port));
            var rows = IPHlpWrapper.GetAllTCPConnections();

            // fetch open known local process with listening ports
            var exRows = rows.Where(x => x.State == TcpState.Listen && knownProcessNames.Keys.Contains(x.Process.ProcessName)).GroupBy(x => x.Process.Id).Select(g => g.Last());
            var exRowIds = exRows.Select(x => x.Process.Id).ToList();

            // obtain command line arguments from open known processes
            List<TcpRowEx> ex = new List<TcpRowEx>();
            foreach (var row in exRows)
            {
                using (var search = new ManagementObjectSearcher(@"SELECT ParentProcessId, CommandLine FROM Win32_Process WHERE ProcessId = " + row.Process.Id))
                {
                    foreach (var moRow in search.Get())
                    {
                        // check if the engine was started as a child of any of the open engines
                        if (!exRowIds.Contains(Int32.Parse(moRow["ParentProcessId"].ToString())) &&
                            !ourPorts.Contains(row.LocalEndPoint.Port))
                        {
                            object cl = moRow["CommandLine"];
                            // CommandLine can be null when WMI cannot read it; an empty string
                            // keeps the regex match working.
                            var rowEx = new TcpRowEx { Row = row, CommandLine = cl == null ? "" : cl.ToString() };
                            rowEx.ConsoleIni = resolveConsoleIni(rowEx);
                            if (rowEx.ConsoleIni != null)
                            {
                                var iniFile = new IniFile(rowEx.ConsoleIni);
                                // The stored value is taken after the last @, with - turned back
                                // into = before Base64 decoding; malformed text makes Convert
                                // throw.
                                Func<string, string> decoder = (s) => Encoding.UTF8.GetString(Convert.FromBase64String(s.Replace('-', '=').Split('@').Last()));
                                rowEx.User = decoder(iniFile.IniReadValue("ManagementConsole", "ManagementConsoleUser"));
                                rowEx.Password = decoder(iniFile.IniReadValue("ManagementConsole", "ManagementConsolePassword"));
                            }
                            // Engines without a console.ini are still added, with no credentials.
                            ex.Add(rowEx);
                        }
                    }
                }
            }

            foreach (var rowEx in ex)
            {
                // setup data structure for server
                var sd = new ServerData { Port = rowEx.Row.LocalEndPoint.Port.ToString(), Secure = false, Username = rowEx.User, Password = rowEx.Password };
                // The name comes from the dictionary, so the process name must be one of its keys,
                // which the filter above ensures.
                sd.Name = "Local " + knownProcessNames[rowEx.Row.Process.ProcessName];

                // try connecting
                var result = TestConnection(sd);

                // Plain HTTP is tried first; an I/O failure means the port likely expects TLS, so
                // the request is repeated once with the flag flipped.
                if (result == TestConnectionResult.WrongProtocol)
                {
                    // try again with different protocol
                    sd.Secure = !sd.Secure;
                    result = TestConnection(sd);
                }

                switch (result)
                {
                    // Only responding servers are kept; errors, or a second protocol mismatch,
                    // drop the engine silently.
                    case TestConnectionResult.Ok:
                        discoveredServers.Add(sd);
                        break;
                }
            }
        }

        // make a RestAPI call to determine if we can get a successful response to one of the known engine calls
        private static TestConnectionResult TestConnection(ServerData serverData)
        {
            var status = new EngineStatusGet(serverData);
            status.GetResponseSync();

            var ex = status.ResponseException;
            if (ex == null) return TestConnectionResult.Ok;

            // An IOException inside the web exception is treated as a protocol mismatch, not as an
            // unreachable server.
            if (  ex.InnerException is System.IO.IOException)
                return TestConnectionResult.WrongProtocol;

            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                var res = (HttpWebResponse)ex.Response;
                switch (res.StatusCode)
                {
                    // A 401 still proves an engine answers, so it counts as found, but the read
                    // credentials are cleared so the user is asked for them.
                    case HttpStatusCode.Unauthorized:
                        // server password protected
                        // clear password, it needs to be queried
                        serverData.Username = "";
                        serverData.Password = "";
                        return TestConnectionResult.Ok;
                    case HttpStatusCode.NotFound:
                        return TestConnectionResult.Error;
                }
            }
            return TestConnectionResult.Error;
        }

        static string resolveConsoleIni(TcpRowEx exRow)
        {
            var alternatives = new List<string>();

            // detect console.ini in the engine process arguments
            var match = consoleArgumentMatcher.Match(exRow.CommandLine);
            string defaultIniFile = "console.ini";
            if (match.Success)
            {
                var m = match.Groups[1].Value.Trim('"');
                // A -y path, without its quotes, only replaces the default when that file exists.
                if (File.Exists(m))
                    defaultIniFile = m;
            }
            try
            {
                // we know that the initial engine was running from the same folder. 
                var startupPath = Path.GetDirectoryName(exRow.Row.Process.MainModule.FileName);
                // alternative 1: look into the process current direcory
                alternatives.Add(defaultIniFile);
                // alternative 2: look into the process startup directory
                alternatives.Add(Path.Combine(startupPath, defaultIniFile));

                // alternative 3: look for the console.ini in the application data folders
                if (!match.Success)
                { // alternative 3 applies only when we rely on the default "console.ini"
                    var fvi = exRow.Row.Process.MainModule.FileVersionInfo;
                    // Builds folder\company\description\version\file; slots 0 and 3 are filled in
                    // the loops below.
                    var alt = new List<string>() { "", fvi.CompanyName, fvi.FileDescription, "", defaultIniFile }.ToArray();
                    List<string> fileVersions = new List<string>();
                    // Version 1/2: look into the folder named after company, description and file version
                    fileVersions.Add(fvi.FileVersion);
                    // Version 2/2: look into the folder without the file version
                    fileVersions.Add("");
                    foreach (var fileVersion in fileVersions)
                    {
                        alt[3] = fileVersion;
                        foreach (var s in consoleIniFolders)
                        {
                            alt[0] = s;
                            alternatives.Add(String.Join("\\", alt));
                        } 
                    }
                }

                // see if the file actually exist 
                foreach (var s in alternatives)
                {
                    if (File.Exists(s))
                        return s;
                }
            }
            catch (System.ComponentModel.Win32Exception) {
                // .Process.MainModule may throw a proper exception
            }
            return null;
        }

        enum TestConnectionResult
        {
            Ok,
            Error,
            WrongProtocol,
        }
    }
}
