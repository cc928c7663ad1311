using Microsoft.ManagementConsole;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Configuration.Ini
{
    // SKELETON: to be filled.
    internal sealed class IniScopeNode : ScopeNodeBase
    {
        public IniScopeNode(ServerData serverData) : base(serverData)
        {
            DisplayName = "INI file";
        }
    }
}
