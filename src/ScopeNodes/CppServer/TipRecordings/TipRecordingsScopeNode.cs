using Microsoft.ManagementConsole;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.TipRecordings
{
    // SKELETON: to be filled.
    internal sealed class TipRecordingsScopeNode : ScopeNodeBase
    {
        public TipRecordingsScopeNode(ServerData serverData) : base(serverData)
        {
            DisplayName = "TIP recordings";
        }
    }
}
