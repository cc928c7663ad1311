/*
 * When the view initializes, it fills its PropertyViewControl once, with one row per public field
 * of the licence data of its LicenseInfoScopeNode. It sends no request of its own.
 */
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Licensing.License
{
    /// <summary>
    /// Property view of one licence file: the fields of the data its node was built with.
    /// </summary>
    internal sealed class LicenseInfoView : FormView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();
            base.OnInitialize(status);

            var node = ScopeNode as LicenseInfoScopeNode;
            var viewControl = Control as PropertyViewControl;
            // If the node or the control is of another type, the view stays empty.
            if (node != null && viewControl != null)
            {
                // None keeps the rows in field order, in place of the control's default ascending
                // sort.
                viewControl.Sorting = SortOrder.None;
                viewControl.AddFields(node.JsonLicenseData);
            }
        }
    }
}
