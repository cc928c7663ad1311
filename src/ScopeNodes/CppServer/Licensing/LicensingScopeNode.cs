using Microsoft.ManagementConsole;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Licensing
{
    // SKELETON: to be filled.
    internal sealed class LicensingScopeNode : ScopeNodeBase
    {
        public LicensingScopeNode(ServerData serverData) : base(serverData)
        {
            DisplayName = "Licensing";
        }
    }
}
