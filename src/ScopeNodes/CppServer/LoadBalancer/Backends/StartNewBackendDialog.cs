using System.Windows.Forms;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Backends
{
    // SKELETON: to be filled.
    internal class StartNewBackendDialog : Form
    {
        public string BackendEid { get; private set; }
    }
}
