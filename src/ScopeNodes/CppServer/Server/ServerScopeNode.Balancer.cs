using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Backends;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Connections;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.ProductInfo;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server
{
    /// <summary>
    /// The load balancer part of a server node.
    /// </summary>
    internal sealed partial class ServerScopeNode
    {
        /// <summary>
        /// The server answered the balancer status request: it is a load balancer. Sets the
        /// balancer's view, actions and children.
        /// </summary>
        private void ShowAsLoadBalancer()
        {
            AddLoadBalancerChildren();
        }

        /// <summary>
        /// Adds the children of a load balancer.
        /// </summary>
        private void AddLoadBalancerChildren()
        {
            Children.Add(new BackendsScopeNode(ServerData));
            Children.Add(new ConnectionsScopeNode(ServerData));
            Children.Add(new ProductInfoScopeNode(ServerData));
        }
    }
}
