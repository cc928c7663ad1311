/*
 * Requests the balancer's sessions with an empty query. DeserializeResponse parses the reply into
 * JsonResponse, and BalancerSessionsGetEventArgs carries that result to handlers once the caller
 * sets ResponseData.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer
{
    /// <summary>
    /// GET /admin/balancer/sessions: the sessions of all backends.
    /// </summary>
    internal class BalancerSessionsGet : RestApiRequestBase
    {
        public BalancerSessionsGet(ServerData serverData) : base(serverData, "/admin/balancer/sessions", "", "GET") { }
        public JsonResponse DeserializeResponse() { return DeserializeResponseAsJson<JsonResponse>(); }

        /// <summary>
        /// The string fields start empty, so a key missing from the reply leaves "" instead of
        /// null. backend_id is a number that matches a backend's numeric id.
        /// </summary>
        public class JsonSession
        {
            public string id = string.Empty;
            public long backend_id;
            public string eid = string.Empty;
            public string client_address = string.Empty;
            public string start_time = string.Empty;
        }

        public class JsonResponse
        {
            /// <summary>
            /// Has no initializer, so it stays null if the reply has no sessions key.
            /// </summary>
            public JsonSession[] sessions;
        }
    }

    internal class BalancerSessionsGetEventArgs : RestApiEventArgs
    {
        public BalancerSessionsGetEventArgs(RestApiEventArgs args) : base(args) { }
        public BalancerSessionsGet.JsonResponse ResponseData { get; set; }
    }
}
