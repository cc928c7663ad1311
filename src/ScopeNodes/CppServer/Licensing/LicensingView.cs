/*
 * Shows the server's client counts. On initialization it subscribes to its LicensingScopeNode's
 * LicensingGetReceived and calls Refresh. Each answer then replaces the rows with the fields of
 * client_count. On shutdown it unsubscribes.
 */
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Licensing;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Licensing
{
    /// <summary>
    /// Property view of the server's client and server connection counts.
    /// </summary>
    internal sealed class LicensingView : FormView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private PropertyViewControl viewControl;

        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();
            base.OnInitialize(status);

            var parentScopeNode = ScopeNode as LicensingScopeNode;
            // The control is kept in a field because the answer handler fills it later.
            viewControl = Control as PropertyViewControl;
            if (viewControl != null && parentScopeNode != null)
            {
                viewControl.Sorting = SortOrder.None;
                parentScopeNode.LicensingGetReceived += OnLicensingGetReceived;
                // The handler is subscribed before Refresh, so that the answer to this request
                // reaches it.
                parentScopeNode.Refresh();
            }
        }

        protected override void OnShutdown(SyncStatus status)
        {
            log.Trace();
            var parentScopeNode = ScopeNode as LicensingScopeNode;
            if (parentScopeNode != null)
            {
                // Without this, the node would keep a reference to this view and call its handler
                // after shutdown.
                parentScopeNode.LicensingGetReceived -= OnLicensingGetReceived;
            }
            base.OnShutdown(status);
        }

        private void OnLicensingGetReceived(object sender, LicensingGetEventArgs e)
        {
            log.Trace();

            // On an error a dialog is shown and the rows shown before are left as they were.
            if (e.ExceptionOccured)
            {
                MessageBox.Show("Failed to fetch data: " + e.HttpException.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (e.ResponseData == null || e.ResponseData.client_count == null)
            {
                log.Error("LicensingGet ResponseData: field 'client_count' is null");
            }
            else
            {
                // Clearing first makes each answer replace the rows instead of adding to them.
                viewControl.Clear();
                viewControl.AddFields(e.ResponseData.client_count);
            }
        }
    }
}
