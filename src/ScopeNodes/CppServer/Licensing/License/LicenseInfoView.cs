using Microsoft.ManagementConsole;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Licensing.License
{
    // SKELETON: to be filled.
    internal sealed class LicenseInfoView : FormView
    {
    }
}
