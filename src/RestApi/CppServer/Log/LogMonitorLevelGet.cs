/*
 * Builds a GET request for the monitor log levels. The reply parses as a list of name and level
 * string pairs.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    internal class LogMonitorLevelGet : RestApiRequestBase
    {
        public LogMonitorLevelGet(ServerData serverData)
            : base(serverData, "/admin/log/monitor/level", "", "GET")
        {
        }

        public JsonResponse[] DeserializeResponse()
        {
            // The reply body is a top-level JSON array, so it is parsed as JsonResponse[] rather
            // than into a wrapper object.
            return DeserializeResponseAsJson<JsonResponse[]>();
        }

        #region Json response structs
#pragma warning disable

        public class JsonResponse
        {
            public string name = string.Empty;
            public string level = string.Empty;
        }

#pragma warning restore
        #endregion Json response structs
    }
}
