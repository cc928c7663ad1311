using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Backends.Backend
{
    // SKELETON: to be filled.
    internal sealed class BackendScopeNode : ScopeNodeBase
    {
        public BackendScopeNode(ServerData serverData, int imageId) : base(serverData)
        {
            ImageId = imageId;
        }

        public bool UpdatedTag { get; set; }

        public void Update(BalancerBackendsGet.JsonBackend backend)
        {
            DisplayName = backend.eid;
            UpdatedTag = true;
        }
    }
}
