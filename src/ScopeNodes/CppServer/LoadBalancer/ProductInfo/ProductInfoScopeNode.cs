using System;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.ProductInfo
{
    // SKELETON: to be filled.
    internal sealed class ProductInfoScopeNode : ScopeNodeBase
    {
        public event EventHandler<BalancerInfoGetEventArgs> BalancerInfoGetReceived;

        public ProductInfoScopeNode(ServerData serverData) : base(serverData)
        {
            DisplayName = "Product Info";
        }
    }
}
