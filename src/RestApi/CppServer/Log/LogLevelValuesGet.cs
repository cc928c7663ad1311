/*
 * Defines a GET request to /admin/log/levelvalues whose reply is read as an array of named numeric
 * log levels.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    internal class LogLevelValuesGet : RestApiRequestBase
    {
        public class ServerLogLevel
        {
            public int value;

            public string name = string.Empty;
        }

        /// <summary>
        /// Fallback table of levels: INHERIT is -1, then TRACE at 0 rising by 10000 per step up to
        /// OFF at 60000.
        /// </summary>
        public static readonly ServerLogLevel[] DefaultValues =
        {
            new ServerLogLevel() {name = "INHERIT", value = -1},
            new ServerLogLevel() {name = "TRACE", value = 0},
            new ServerLogLevel() {name = "DEBUG", value = 10000},
            new ServerLogLevel() {name = "INFO", value = 20000},
            new ServerLogLevel() {name = "WARN", value = 30000},
            new ServerLogLevel() {name = "ERROR", value = 40000},
            new ServerLogLevel() {name = "FATAL", value = 50000},
            new ServerLogLevel() {name = "OFF", value = 60000}
        };

        public LogLevelValuesGet(ServerData serverData)
            : base(serverData, "/admin/log/levelvalues", "", "GET")
        {
        }

        /// <summary>
        /// Nothing here validates the array; the result is whatever the base JSON deserializer
        /// yields.
        /// </summary>
        public ServerLogLevel[] DeserializeResponse()
        {
            return DeserializeResponseAsJson<ServerLogLevel[]>();
        }
    }
}
