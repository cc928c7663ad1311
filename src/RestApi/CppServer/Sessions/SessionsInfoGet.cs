/*
 * Describes a GET request to /admin/sessions/info for one session id and maps its JSON reply onto
 * JsonResponse. DeserializeResponse passes JsonResponse to the base class's JSON helper as the
 * target type.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Sessions
{
    internal class SessionsInfoGet : RestApiRequestBase
    {
        public SessionsInfoGet(ServerData serverData, string sessionId)
            : base(serverData, "/admin/sessions/info", "id=" + sessionId, "GET")
        {
        }

        /// <summary>
        /// Returns whatever the base JSON helper yields for JsonResponse, with no checks of its
        /// own.
        /// </summary>
        public JsonResponse DeserializeResponse()
        {
            return DeserializeResponseAsJson<JsonResponse>();
        }

        // JSON response types.
        public class JsonResponse
        {
            public string id = string.Empty;
            /// <summary>
            /// The int fields need no initializer because they start at 0.
            /// </summary>
            public int session_number;
            public string client_ip = string.Empty;
            public string client_socket_id = string.Empty;
            public string client_connection_type = string.Empty;
            public string current_package = string.Empty;
            public string current_panel = string.Empty;
            public string current_screen = string.Empty;
            public string device_name = string.Empty;
            public string user_name = string.Empty;
            public string host_socket_id = string.Empty;
            public int screen_count;
            public int panel_count;
            public int script_count;
            /// <summary>
            /// Times are kept as the strings the reply sends and are not parsed here.
            /// </summary>
            public string last_activity = string.Empty;
            public string start_time = string.Empty;
            /// <summary>
            /// Unlike the string fields, packages has no initializer, so it is null until something
            /// assigns it.
            /// </summary>
            public JsonPackage[] packages;
            public string label = string.Empty;
            public int status;
        }

        /// <summary>
        /// One element of JsonResponse.packages, pairing a numeric id with a file name.
        /// </summary>
        public class JsonPackage
        {
            public int id;
            public string filename = string.Empty;
        }
    }
}
