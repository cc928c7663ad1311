/*
 * Sends POST /admin/balancer/connections/stop with query id=<id>; for example, 42 gives id=42. No
 * response body is deserialized.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer {
    class BalancerConnectionsStopPost : RestApiRequestBase {
        public BalancerConnectionsStopPost(ServerData serverData, long id)
            : base(serverData,
                "/admin/balancer/connections/stop",
                "id=" + id,
                "POST") {
        }
    }
}
