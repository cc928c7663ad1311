/*
 * Builds a GET request for the balancer support path on one server, with no parameters.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer {

    internal class BalancerSupportGet : RestApiRequestBase {

        public BalancerSupportGet( ServerData serverData ) 
            : base( serverData, "/admin/balancer/support", "", "GET" ) {
        }
    }
}
