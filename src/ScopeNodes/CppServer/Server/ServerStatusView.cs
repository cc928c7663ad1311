/*
 * Shows an engine node's status in a property list. On initialize it subscribes to the node's
 * status and error events and asks for the status. Each status answer clears the list and adds the
 * answer's plain fields, then statistics and packages sections, while an error message replaces
 * everything with one Error row. While the view is subscribed, the node sends its error texts here
 * instead of to message boxes; shutdown unsubscribes under the same null checks.
 */
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server
{
    /// <summary>
    /// An engine's status fields, then its statistics and packages; or the error text of the
    /// node's last failed request.
    /// </summary>
    internal sealed class ServerStatusView : FormView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ServerScopeNode parentScopeNode;
        private PropertyViewControl viewControl;

        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();
            base.OnInitialize(status);

            parentScopeNode = ScopeNode as ServerScopeNode;
            viewControl = Control as PropertyViewControl;
            // If either cast fails, nothing is subscribed, and OnShutdown checks the same pair.
            if (parentScopeNode != null && viewControl != null)
            {
                // Keeps rows in insertion order, so each section follows its fields.
                viewControl.Sorting = SortOrder.None;
                parentScopeNode.LogStatusGetReceived += OnLogStatusGetReceived;
                parentScopeNode.ErrorMessage += OnErrorMessage;
                // Requested after subscribing, so the answer cannot arrive unseen.
                parentScopeNode.RequestStatus();
            }
        }

        protected override void OnShutdown(SyncStatus status)
        {
            log.Trace();
            if (parentScopeNode != null && viewControl != null)
            {
                parentScopeNode.LogStatusGetReceived -= OnLogStatusGetReceived;
                parentScopeNode.ErrorMessage -= OnErrorMessage;
            }
            base.OnShutdown(status);
        }

        private void OnErrorMessage(object sender, ErrorMessageEventArgs e)
        {
            log.Trace();
            viewControl.Clear();
            viewControl.Add("Error", e.ErrorMessage, false);
        }

        private void OnLogStatusGetReceived(object sender, LogStatusGetEventArgs e)
        {
            log.Trace();
            var data = e.ResponseData;
            if (data == null)
            {
                // A null body leaves the previous rows in place.
                log.Error("LogStatusGet ResponseData is null");
                return;
            }
            viewControl.Clear();
            AddFields(data);
            if (data.Statistics != null)
            {
                // A row with an empty value heads each section.
                viewControl.Add("Statistics", string.Empty, true);
                AddFields(data.Statistics);
            }
            if (data.Packages != null)
            {
                viewControl.Add("Packages", string.Empty, true);
                foreach (var package in data.Packages)
                {
                    viewControl.Add(package.PackageName, package.PackageId.ToString(CultureInfo.InvariantCulture), false);
                }
            }
        }

        /// <summary>
        /// One row per field that holds text, a number or a flag, named as in the answer.
        /// </summary>
        private void AddFields(object data)
        {
            // Type.GetFields() returns only public fields, in no guaranteed order. Nested objects,
            // lists and types such as DateTime or decimal are skipped.
            foreach (var field in data.GetType().GetFields())
            {
                if (field.FieldType.IsPrimitive || field.FieldType == typeof(string))
                {
                    // A null string shows as an empty value, and numbers use the invariant
                    // culture.
                    viewControl.Add(field.Name, System.Convert.ToString(field.GetValue(data), CultureInfo.InvariantCulture), false);
                }
            }
        }
    }
}
