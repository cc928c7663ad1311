using System.ComponentModel;
using Microsoft.ManagementConsole;

namespace Welravo.JalreTec.ManagementConsole
{
    //
    // A wrapper class used in the custom actions to register the MMC snap-in
    //
    [RunInstaller(true)]
    public class InstallUtilSupport : SnapInInstaller
    {
    }
}
