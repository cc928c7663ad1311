/*
 * Builds GET /admin/balancer/backends with query id=<id>, the id string appended unencoded.
 * DeserializeResponse reads a single backend, in the same JSON shape as the full backend list,
 * into JsonResponse.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer {
    class BalancerBackendGet : RestApiRequestBase {
        public class JsonResponse {
            public BalancerBackendsGet.JsonBackend backend;
        }

        public BalancerBackendGet(ServerData serverData, string id)
            : base(serverData,
                "/admin/balancer/backends", "id=" + id,
                "GET") {
        }

        public JsonResponse DeserializeResponse() {
            return DeserializeResponseAsJson<JsonResponse>();
        }
    }

    class BalancerBackendGetEventArgs : RestApiEventArgs {
        public BalancerBackendGetEventArgs(RestApiEventArgs args) : base(args) { }
        /// <summary>
        /// Left null by the constructor; the code that raises the event fills it from
        /// DeserializeResponse.
        /// </summary>
        public BalancerBackendGet.JsonResponse ResponseData { get; set; }
    }
}
