using Microsoft.ManagementConsole;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor
{
    // SKELETON: to be filled.
    internal sealed class MonitorScopeNode : ScopeNodeBase
    {
        public MonitorScopeNode(ServerData serverData) : base(serverData)
        {
            DisplayName = "Monitor";
        }
    }
}
