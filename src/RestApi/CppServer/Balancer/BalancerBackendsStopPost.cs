
/*
 * Builds a POST request to /admin/balancer/backends/stop, passing the numeric backend id as the id
 * query parameter.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer
{
    internal class BalancerBackendsStopPost : RestApiRequestBase
    {
        public BalancerBackendsStopPost(ServerData serverData, long id) : base(serverData, "/admin/balancer/backends/stop", $"id={id}", "POST")
        {
        }
    }
}
