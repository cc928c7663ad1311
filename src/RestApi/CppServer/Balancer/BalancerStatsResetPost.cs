namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer
{
    //
    // A class to execute a 'POST /admin/balancer/stats/reset' request
    //
    class BalancerStatsResetPost : RestApiRequestBase
    {
        //
        // Constructor
        //
        public BalancerStatsResetPost(ServerData serverData)
            : base(serverData, "/admin/balancer/stats/reset", "", "POST")
        {
        }
    }
}
