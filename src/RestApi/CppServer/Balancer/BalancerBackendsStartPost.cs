
/*
 * Builds a POST request to /admin/balancer/backends/start, passing the given eid as the eid query
 * parameter.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer
{
    internal class BalancerBackendsStartPost : RestApiRequestBase
    {
        public BalancerBackendsStartPost(ServerData serverData, string eid) : base(serverData, "/admin/balancer/backends/start", $"eid={eid}", "POST")
        {
        }
    }
}
