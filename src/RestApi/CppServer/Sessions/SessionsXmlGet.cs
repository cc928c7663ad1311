/*
 * Builds GET /admin/sessions/xml for one session and declares the JSON shape of a session record.
 * The record covers the client endpoint and socket ids, screen, panel and script counters, the
 * current package, panel and screen, the user and device, timestamps kept as strings, and the
 * packages in use. No deserialize helper is defined here.
 */
using System.Web;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;
using Newtonsoft.Json;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Sessions
{
    internal class SessionsXmlGet : RestApiRequestBase
    {
        public class JsonResponse
        {
            /// <summary>
            /// Every string starts empty and every counter starts at 0, so members missing from the
            /// reply never read as null.
            /// </summary>
            public JsonResponse()
            {
                id = string.Empty;
                session_number = 0;
                client_ip = string.Empty;
                client_socket_id = string.Empty;
                client_connection_type = string.Empty;
                screen_count = 0;
                panel_count = 0;
                script_count = 0;
                current_package = string.Empty;
                current_panel = string.Empty;
                current_screen = string.Empty;
                device_name = string.Empty;
                user_name = string.Empty;
                host_socket_id = string.Empty;
                // last_activity and start_time are kept as text exactly as sent; no date parsing
                // happens here.
                last_activity = string.Empty;
                start_time = string.Empty;
                status = 0;
                label = string.Empty;
            }

            public string id;
            public int session_number;
            public string client_ip;
            public string client_socket_id;
            public string client_connection_type;
            public int screen_count;
            public int panel_count;
            public int script_count;
            public string current_package;
            public string current_panel;
            public string current_screen;
            public string device_name;
            public string user_name;
            public string host_socket_id;
            public string last_activity;
            public string start_time;
            public int status;
            public string label;
            /// <summary>
            /// packages has no default and stays null when absent, unlike the scalar fields set in
            /// the constructor.
            /// </summary>
            public JsonPackage[] packages;
        }

        /// <summary>
        /// This package entry carries only id and filename, with no description field as in
        /// PackagesGet.
        /// </summary>
        public class JsonPackage
        {
            public JsonPackage()
            {
                id = 0;
                filename = string.Empty;
            }

            public int id;
            public string filename;
        }

        /// <summary>
        /// The session id goes into the query exactly as given; no encoding is applied. For
        /// sessionId "7" the query is id=7.
        /// </summary>
        public SessionsXmlGet(ServerData serverData, string sessionId) : base(serverData, "/admin/sessions/xml", $"id={sessionId}", "GET")
        {
        }
    }
}
