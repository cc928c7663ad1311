using System;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Connections
{
    // SKELETON: to be filled.
    internal sealed class ConnectionsScopeNode : ScopeNodeBase
    {
        public event EventHandler<BalancerConnectionsGetEventArgs> BalancerConnectionsGetReceived;

        public ConnectionsScopeNode(ServerData serverData) : base(serverData)
        {
            DisplayName = "Connections";
        }

        public void BalancerConnectionsStopPostRequest(long id)
        {
        }
    }
}
