/*
 * Requests the balancer sessions table by GET with no query and deserializes it as column names
 * plus rows of strings; the event args carry the parsed table.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer {
    internal class BalancerSessionsTableGet : RestApiRequestBase {
        public BalancerSessionsTableGet(ServerData serverData) : base(serverData, "/admin/balancer/sessions/table", "", "GET") { }
        public JsonResponse DeserializeResponse() { return DeserializeResponseAsJson<JsonResponse>(); }
        public class JsonResponse {
            public string[] columns;
            /// <summary>
            /// Each inner array is one row of cell strings.
            /// </summary>
            public string[][] rows;
        }
    }

    internal class BalancerSessionsTableGetEventArgs : RestApiEventArgs {
        public BalancerSessionsTableGetEventArgs(RestApiEventArgs args) : base(args) { }
        public BalancerSessionsTableGet.JsonResponse ResponseData { get; set; }
    }
}
