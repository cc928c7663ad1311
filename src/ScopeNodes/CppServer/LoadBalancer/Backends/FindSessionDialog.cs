using System.Windows.Forms;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Backends
{
    // SKELETON: to be filled.
    internal class FindSessionDialog : Form
    {
        public class SessionTable
        {
            public string[] columns;
            public string[][] rows;
        }

        public FindSessionDialog(ServerData serverData, SessionTable sessionTable)
        {
        }
    }
}
