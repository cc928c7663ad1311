/*
 * Shows load balancer product information as a flat list of name/value rows in a management
 * console form view. On initialize it takes its scope node and property control, subscribes to the
 * node's BalancerInfoGetReceived event and then asks the node to refresh. Each reply clears the
 * list and refills it in three passes: configuration entries, third-party library versions, then a
 * fixed set of backend properties. On shutdown it unsubscribes. Failures are logged; an HTTP
 * exception also raises a message box.
 */
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.ProductInfo;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.ProductInfo
{
    internal sealed class ProductInfoView : FormView
    {
        /// <summary>
        /// One logger shared by all instances, named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Both fields are set in OnInitialize by as-casts and stay null when the scope node or
        /// control has another type. Every later use checks for null.
        /// </summary>
        private ProductInfoScopeNode parentScopeNode;
        private PropertyViewControl viewControl;

        /// <summary>
        /// Initialize product info view.
        /// </summary>
        /// <param name="status">Async status.</param>
        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();
            base.OnInitialize(status);

            // The as-casts yield null rather than throwing on a type mismatch, so the view can
            // still initialize without wiring anything.
            parentScopeNode = ScopeNode as ProductInfoScopeNode;
            viewControl = Control as PropertyViewControl;
            if (parentScopeNode != null)
            {
                // The handler is attached before Refresh, so a reply raised during or right after
                // the refresh reaches this view.
                parentScopeNode.BalancerInfoGetReceived += OnBalancerInfoGetReceived;
                parentScopeNode.Refresh();
            }

            if (viewControl != null)
            {
                // With no sorting, rows stay in the order they were added, which keeps the
                // grouping and the fixed order of the backend rows below.
                viewControl.Sorting = SortOrder.None;
            }
        }

        protected override void OnShutdown(SyncStatus status)
        {
            log.Trace();
            if (parentScopeNode != null)
            {
                // Detaching here stops the scope node from calling into a shut-down view and from
                // keeping a reference to it.
                parentScopeNode.BalancerInfoGetReceived -= OnBalancerInfoGetReceived;
            }
            base.OnShutdown(status);
        }

        private void OnBalancerInfoGetReceived(object sender, BalancerInfoGetEventArgs e)
        {
            log.Trace();
            // Without the property control the whole reply is ignored, including errors.
            if (viewControl != null)
            {
                // On an HTTP failure the error is logged and shown in a modal box. The method
                // returns before Clear, so rows from the last successful load stay visible.
                if (e.ExceptionOccured)
                {
                    log.ErrorFormat("BalancerInfoGet HttpException: {0}", e.HttpException.Message);
                    MessageBox.Show("Failed to fetch data: " + e.HttpException.Message, "Error", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }

                var responseJson = e.ResponseData;
                // A missing payload is only logged; returning before Clear leaves the previous
                // rows in place.
                if (responseJson == null)
                {
                    log.Error("BalancerInfoGet ResponseData is null");
                    return;
                }
                // Clearing first means each refresh replaces the list instead of appending
                // duplicate rows.
                viewControl.Clear();

                // Each section is checked on its own, so a null configuration only logs an error
                // while the library and backend rows are still added.
                if (responseJson.configuration != null)
                {
                    foreach (var configEntry in responseJson.configuration)
                    {
                        viewControl.Add(configEntry.name, configEntry.value, false);
                    }
                }
                else
                {
                    log.Error("BalancerInfoGet ResponseData: field 'configuration' is null");
                }
                if (responseJson.thirdpartylist != null)
                {
                    foreach (var lib in responseJson.thirdpartylist)
                    {
                        // Third-party libraries appear as rows named after the library, with its
                        // version as the value.
                        viewControl.Add(lib.name, lib.version, false);
                    }
                }
                else
                {
                    log.Error("BalancerInfoGet ResponseData: field 'thirdpartylist' is null");
                }

                // A missing backend_info block is skipped without any log entry, unlike the two
                // sections above.
                if (responseJson.backend_info != null)
                {
                    var backendJson = responseJson.backend_info;
                    // String fields are added as they are, so a null value shows an empty cell.
                    viewControl.Add("Bidirectional", backendJson.Bidirectional.ToString(), false);
                    viewControl.Add("Build", backendJson.Build, false);
                    // Numbers and flags are turned into text with ToString, so bools show as True
                    // or False and numbers in their default format.
                    viewControl.Add("Charset", backendJson.CharSet.ToString(), false);
                    viewControl.Add("Citrix", backendJson.Citrix.ToString(), false);
                    viewControl.Add("Codepage", backendJson.Codepage.ToString(), false);
                    viewControl.Add("Compiler version", backendJson.CompilerVersion, false);
                    viewControl.Add("DBCS", backendJson.DBCS.ToString(), false);
                    viewControl.Add("FIPS 140-2 Error", backendJson.FIPS_140_2Error, false);
                    viewControl.Add("FIPS 140-2 Mode", backendJson.FIPS_140_2Mode, false);
                    viewControl.Add("ICU version", backendJson.ICUVersion, false);
                    viewControl.Add("LibXML version", backendJson.LibXMLVersion, false);
                    viewControl.Add("LibXSLT version", backendJson.LibXSLTVersion, false);
                    viewControl.Add("MRI code", backendJson.MRI_Code, false);
                    viewControl.Add("MRI path", backendJson.MRI_Path, false);
                    viewControl.Add("Machine name", backendJson.MachineName, false);
                    viewControl.Add("Memory manager strategy", backendJson.MemoryManagerStrategy, false);
                    viewControl.Add("OS OEM codepage", backendJson.OS_OEM_Codepage.ToString(), false);
                    viewControl.Add("OS codepage", backendJson.OS_Codepage.ToString(), false);
                    viewControl.Add("OS file handles", backendJson.OSFileHandles.ToString(), false);
                    viewControl.Add("OS max file handles", backendJson.OSMaxFileHandles.ToString(), false);
                    viewControl.Add("OS", backendJson.OS, false);
                    viewControl.Add("OpenSSL version", backendJson.OpenSSLVersion, false);
                    viewControl.Add("Path", backendJson.Path, false);
                    // ProcessorQty is already a string, so it is added without conversion.
                    viewControl.Add("Processor count", backendJson.ProcessorQty, false);
                    viewControl.Add("Processor", backendJson.Processor, false);
                    viewControl.Add("Product", backendJson.Product, false);
                    viewControl.Add("SSH version", backendJson.SSHVersion, false);
                    viewControl.Add("Screen size", backendJson.ScreenSize, false);
                    viewControl.Add("Socket manager strategy", backendJson.SocketManagerStrategy, false);
                    viewControl.Add("System colors", backendJson.SystemColors.ToString(), false);
                    viewControl.Add("Terminal server", backendJson.TerminalServer.ToString(), false);
                    viewControl.Add("Version", backendJson.Version, false);
                }
            }
        }
    }
}
