using System.Windows.Forms;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Connections
{
    // SKELETON: to be filled.
    internal class ConnectionsViewControl : UserControl
    {
        public ConnectionsView View { get; set; }

        public void OnBalancerConnectionsGetReceived(object sender, BalancerConnectionsGetEventArgs e)
        {
        }
    }
}
