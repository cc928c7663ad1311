using Microsoft.ManagementConsole;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Packages
{
    // SKELETON: to be filled.
    internal sealed class PackagesScopeNode : ScopeNodeBase
    {
        public PackagesScopeNode(ServerData serverData) : base(serverData)
        {
            DisplayName = "Packages";
        }
    }
}
