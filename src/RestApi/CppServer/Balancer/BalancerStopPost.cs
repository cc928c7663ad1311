namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer
{
    //
    // A class to execute a 'POST /admin/balancer/stop' request
    //
    class BalancerStopPost : RestApiRequestBase
    {
        //
        // Constructor
        //
        public BalancerStopPost(ServerData serverData)
            : base(serverData, "/admin/balancer/stop", "", "POST")
        {
        }
    }
}
