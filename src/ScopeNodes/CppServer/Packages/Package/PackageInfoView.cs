/*
 * Shows one package's info as property fields. When the view starts, it subscribes to its
 * PackageScopeNode's PackagesInfoGetReceived event and asks the node to refresh, and each answer
 * replaces the fields. On shutdown it unsubscribes again.
 */
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Packages;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Packages.Package
{
    /// <summary>
    /// Property view of one package's info.
    /// </summary>
    internal sealed class PackageInfoView : FormView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private PropertyViewControl viewControl;

        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();
            base.OnInitialize(status);

            var parentScopeNode = ScopeNode as PackageScopeNode;
            viewControl = Control as PropertyViewControl;
            if (viewControl != null && parentScopeNode != null)
            {
                // Turning sorting off keeps the fields in the order the answer lists them.
                viewControl.Sorting = SortOrder.None;
                // The handler is attached before Refresh so that the answer to this first request
                // reaches it.
                parentScopeNode.PackagesInfoGetReceived += OnPackagesInfoGetReceived;
                parentScopeNode.Refresh();
            }
        }

        protected override void OnShutdown(SyncStatus status)
        {
            log.Trace();
            var parentScopeNode = ScopeNode as PackageScopeNode;
            if (parentScopeNode != null)
            {
                // Detaching stops the node from calling into a view that has shut down.
                parentScopeNode.PackagesInfoGetReceived -= OnPackagesInfoGetReceived;
            }
            base.OnShutdown(status);
        }

        private void OnPackagesInfoGetReceived(object sender, PackagesInfoGetEventArgs e)
        {
            log.Trace();

            if (e.ExceptionOccured)
            {
                MessageBox.Show("Failed to fetch data: " + e.HttpException.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (e.ResponseData == null)
            {
                // A reply with no exception but no data is only logged, and the shown fields stay
                // as they were.
                log.Error("PackagesInfoGet ResponseData is null");
            }
            else
            {
                // Clear comes first so each answer replaces the fields rather than adding to them.
                viewControl.Clear();
                viewControl.AddFields(e.ResponseData);
            }
        }
    }
}
