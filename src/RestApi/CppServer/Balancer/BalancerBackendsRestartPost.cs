namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer
{
    /// <summary>
    /// Restarts a load-balancer backend chosen by its numeric id.
    /// </summary>
    internal class BalancerBackendsRestartPost : RestApiRequestBase
    {
        public BalancerBackendsRestartPost(ServerData serverData, long id) : base(serverData, "/admin/balancer/backends/restart", $"id={id}", "POST")
        {
        }
    }
}
