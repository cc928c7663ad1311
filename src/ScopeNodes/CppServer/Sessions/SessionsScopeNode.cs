using Microsoft.ManagementConsole;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions
{
    // SKELETON: to be filled.
    internal sealed class SessionsScopeNode : ScopeNodeBase
    {
        public SessionsScopeNode(ServerData serverData) : base(serverData)
        {
            DisplayName = "Sessions";
        }
    }
}
