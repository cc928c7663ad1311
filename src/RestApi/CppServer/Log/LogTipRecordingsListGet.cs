/*
 * Asks the tip recordings endpoint for a listing with the query list=1. It parses the top-level
 * JSON array into one JsonResponse per recording file, holding the size, the file name, and the
 * creation and modification times as strings.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    internal class LogTipRecordingsListGet : RestApiRequestBase
    {
        public LogTipRecordingsListGet(ServerData serverData)
            : base(serverData, "/admin/log/tip/recordings", "list=1", "GET")
        {
        }

        public JsonResponse[] DeserializeResponse()
        {
            return DeserializeResponseAsJson<JsonResponse[]>();
        }

        #region Json response structs
#pragma warning disable

        public class JsonResponse
        {
            public int size;
            public string filename = string.Empty;
            public string created = string.Empty;
            public string last_modified = string.Empty;
        }

#pragma warning restore
        #endregion Json response structs
    }
}
