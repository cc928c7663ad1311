/*
 * Requests GET /admin/log/status and maps the JSON reply onto JsonResponse. JsonResponse holds
 * product, build and host details, the ports, nested package entries and a JsonStat block of
 * connection statistics. DeserializeResponse hands the target type to the base class's generic
 * JSON helper, so whatever that helper does on bad or empty input applies here too.
 */
using System;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    internal class LogStatusGet : RestApiRequestBase
    {
        public class JsonResponse
        {
            /// <summary>
            /// Each string field starts as an empty string. A member the deserializer does not set
            /// therefore reads as "" rather than null. The int and bool fields keep their defaults
            /// of 0 and false.
            /// </summary>
            public JsonResponse()
            {
                Product = string.Empty;
                Version = string.Empty;
                Build = string.Empty;
                ScreenSize = string.Empty;
                MachineName = string.Empty;
                Processor = string.Empty;
                ProcessorQty = string.Empty;
                OS = string.Empty;
                CommandLine = string.Empty;
                CompilerVersion = string.Empty;
                Path = string.Empty;
                Directory = string.Empty;
                MemoryManagerStrategy = string.Empty;
                SocketManagerStrategy = string.Empty;
                OpenSSLVersion = String.Empty;
                FIPS_140_2Mode = String.Empty;
                FIPS_140_2Error = String.Empty;
                LibXMLVersion = String.Empty;
                LibXSLTVersion = String.Empty;
                ICUVersion = String.Empty;
                SSHVersion = String.Empty;
                MRI_Path = String.Empty;
                MRI_Code = String.Empty;
            }

            public string Product;
            public string Version;
            public string Build;
            public string ScreenSize;
            public string MachineName;
            public string Processor;
            public string ProcessorQty;
            public string OS;
            public string CommandLine;
            public string CompilerVersion;
            public string Path;
            public string Directory;
            public string MemoryManagerStrategy;
            public string SocketManagerStrategy;
            public string OpenSSLVersion;
            public string FIPS_140_2Mode;
            public string FIPS_140_2Error;
            public string LibXMLVersion;
            public string LibXSLTVersion;
            public string ICUVersion;
            public string SSHVersion;
            public string MRI_Path;
            public string MRI_Code;

            /// <summary>
            /// These numeric and flag fields have no initializer, so an absent member reads as 0 or
            /// false. That looks the same as a real zero or false reported by the server.
            /// </summary>
            public int Codepage;
            public int OS_Codepage;
            public int OS_OEM_Codepage;
            public int SystemColors;
            public int CharSet;
            public bool Bidirectional;
            public bool DBCS;
            public bool TerminalServer;
            public bool Citrix;

            public int BoundCPU;

            public int SecureServerPort;
            public int ServerPort;
            public int SecureSMCPort;
            public int SMCPort;
            public bool Service;
            public int OSFileHandles;
            public int OSMaxFileHandles;

            /// <summary>
            /// Packages is not initialized, so it stays null when the reply has no packages member;
            /// callers must check it before iterating.
            /// </summary>
            public JsonPackage[] Packages;

            /// <summary>
            /// Statistics is likewise null unless the reply contains it.
            /// </summary>
            public JsonStat Statistics;
        }

        /// <summary>
        /// Connection counters and timings are held as long, so large cumulative totals such as
        /// TotConnections or ElapsedTime have room beyond the int range.
        /// </summary>
        public class JsonStat
        {
            public long TotConnections;
            public long AvgConnTime;
            public long MaxConnTime;
            public long MinConnTime;
            public long ConnFailed;
            public long ConnBroken;
            public long MaxConcurrentConnections;
            public long ElapsedTime;
            public long MaxScreenTransPerConn;
            public long AvgScreenTransPerConn;
            public long MinScreenTransPerConn;
        }

        public class JsonPackage
        {
            /// <summary>
            /// The defaults give an entry missing its name an empty string and an entry missing its
            /// id the value 0.
            /// </summary>
            public JsonPackage()
            {
                PackageName = string.Empty;
                PackageId = 0;
            }

            public string PackageName;
            public int PackageId;
        }

        public LogStatusGet(ServerData serverData) : base(serverData, "/admin/log/status", "", "GET")
        {
        }

        /// <summary>
        /// The response is read only through the base helper, so it is meaningful only after the
        /// base request has completed.
        /// </summary>
        public JsonResponse DeserializeResponse()
        {
            return DeserializeResponseAsJson<JsonResponse>();
        }
    }
}
