/*
 * Turns a server node into a load balancer node and runs the balancer's requests.
 * ShowAsLoadBalancer creates a second RestApiModel, balancerModel, and routes its sending and
 * receiving events to the node's shared handlers. It passes status, statistics and sessions
 * answers on through the three LoadBalancer events, and it replaces the node's view, actions and
 * children. The actions and RefreshLoadBalancer send requests on balancerModel, and the
 * OnLoadBalancer handlers receive the answers and report failures through ReportBalancerFailure.
 * The support data file name is kept in a field between the request and its answer.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Backends;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Connections;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.ProductInfo;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server
{
    /// <summary>
    /// The load balancer part of a server node.
    /// </summary>
    internal sealed partial class ServerScopeNode
    {
        /// <summary>
        /// Null until ShowAsLoadBalancer runs; RefreshLoadBalancer and all the balancer actions
        /// dereference it.
        /// </summary>
        private RestApiModel balancerModel;
        /// <summary>
        /// Set by SaveLoadBalancerSupportData and read when the answer arrives. There is only one
        /// field, so the next answer is written to the last name that was set.
        /// </summary>
        private string balancerSupportFileName;

        /// <summary>
        /// Raised with the answer's event args from balancerModel's matching Received events, which
        /// are wired in ShowAsLoadBalancer.
        /// </summary>
        internal event EventHandler<BalancerStatusGetEventArgs> LoadBalancerStatusReceived;
        internal event EventHandler<BalancerStatsGetEventArgs> LoadBalancerStatsReceived;
        internal event EventHandler<BalancerSessionsGetEventArgs> LoadBalancerSessionsReceived;

        /// <summary>
        /// The server answered the balancer status request: it is a load balancer. Sets the
        /// balancer's view, actions and children.
        /// </summary>
        private void ShowAsLoadBalancer()
        {
            log.Trace();
            // A separate model from the constructor's, built on the same ServerData.
            balancerModel = new RestApiModel(ServerData);

            balancerModel.BalancerStatusGetSending += OnRequestSending;
            balancerModel.BalancerStatsGetSending += OnRequestSending;
            balancerModel.BalancerSessionsGetSending += OnRequestSending;
            balancerModel.BalancerStopPostSending += OnRequestSending;
            balancerModel.BalancerStatsResetPostSending += OnRequestSending;
            balancerModel.BalancerSupportGetSending += OnRequestSending;

            balancerModel.BalancerStatusGetReceiving += OnRequestReceiving;
            balancerModel.BalancerStatsGetReceiving += OnRequestReceiving;
            balancerModel.BalancerSessionsGetReceiving += OnRequestReceiving;
            balancerModel.BalancerStopPostReceiving += OnRequestReceiving;
            balancerModel.BalancerStatsResetPostReceiving += OnRequestReceiving;
            balancerModel.BalancerSupportGetReceiving += OnRequestReceiving;

            // Status, statistics and sessions answers are passed on unchanged, failures included;
            // the stop, reset and support answers are handled in this file instead.
            balancerModel.BalancerStatusGetReceived += (s, e) => Raise(LoadBalancerStatusReceived, e);
            balancerModel.BalancerStatsGetReceived += (s, e) => Raise(LoadBalancerStatsReceived, e);
            balancerModel.BalancerSessionsGetReceived += (s, e) => Raise(LoadBalancerSessionsReceived, e);
            balancerModel.BalancerStopPostReceived += OnLoadBalancerStopPostReceived;
            balancerModel.BalancerStatsResetPostReceived += OnLoadBalancerStatsResetPostReceived;
            balancerModel.BalancerSupportGetReceived += OnLoadBalancerSupportGetReceived;

            ImageId = (int)ImageType.LOAD_BALANCER;

            // The engine's view and actions do not apply to a balancer.
            ViewDescriptions.Clear();
            ViewDescriptions.Add(new FormViewDescription
            {
                DisplayName = "Load balancer",
                ViewType = typeof(LoadBalancerView),
                ControlType = typeof(PropertyViewControl)
            });
            ViewDescriptions.DefaultIndex = 0;

            // Removes any earlier actions, so only the three balancer actions remain.
            ActionsPaneItems.Clear();
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Stop balancer", "Stop the load balancer", (int)ImageType.STOP_ICON, new System.Action(OnStopLoadBalancerClick)));
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Reset statistics", "Reset the load balancer's statistics", (int)ImageType.RESTART_ICON, new System.Action(OnResetLoadBalancerStatsClick)));
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Support data", "Save the load balancer's support data to a file", (int)ImageType.SAVE_ICON, new System.Action(OnLoadBalancerSupportDataClick)));

            // Adds the balancer's three child nodes instead of the engine's six.
            AddLoadBalancerChildren();
        }

        private void AddLoadBalancerChildren()
        {
            log.Trace();
            Children.Add(new BackendsScopeNode(ServerData));
            Children.Add(new ConnectionsScopeNode(ServerData));
            Children.Add(new ProductInfoScopeNode(ServerData));
        }

        /// <summary>
        /// Asks for the balancer's status, statistics and sessions; LoadBalancerView shows them.
        /// </summary>
        internal void RefreshLoadBalancer()
        {
            log.Trace();
            // Each answer raises its own LoadBalancer event.
            balancerModel.BalancerStatusGetRequest();
            balancerModel.BalancerStatsGetRequest();
            balancerModel.BalancerSessionsGetRequest();
        }

        /// <summary>
        /// What the Support data action does once the user has picked the file.
        /// </summary>
        internal void SaveLoadBalancerSupportData(string fileName)
        {
            log.Trace();
            // Stored before the request so that OnLoadBalancerSupportGetReceived knows where to
            // write the answer.
            balancerSupportFileName = fileName;
            balancerModel.BalancerSupportGetRequest();
        }

        private void OnStopLoadBalancerClick()
        {
            log.Trace();
            balancerModel.BalancerStopPostRequest();
        }

        private void OnResetLoadBalancerStatsClick()
        {
            log.Trace();
            // The request takes an id that it does not send.
            balancerModel.BalancerStatsResetPostRequest(0);
        }

        private void OnLoadBalancerSupportDataClick()
        {
            log.Trace();
            using (var dialog = new SaveFileDialog())
            {
                dialog.FileName = "balancer_support.zip";
                dialog.Filter = "Zip files (*.zip)|*.zip|All files (*.*)|*.*";
                // On Cancel nothing is sent.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    SaveLoadBalancerSupportData(dialog.FileName);
                }
            }
        }

        // The balancer is stopping: it no longer answers.
        private void OnLoadBalancerStopPostReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();
            // Only a successful stop marks the server offline; a failed stop leaves the node as it
            // was and shows the error.
            if (ReportBalancerFailure("stop the load balancer", e))
            {
                return;
            }
            // The node listens to ServerData.Offline in OnServerOffline, which sets the offline
            // icon.
            ServerData.OnOffline();
        }

        private void OnLoadBalancerStatsResetPostReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();
            if (ReportBalancerFailure("reset the statistics", e))
            {
                return;
            }
            // Asks again for status, statistics and sessions so the views show the reset values.
            RefreshLoadBalancer();
        }

        private void OnLoadBalancerSupportGetReceived(object sender, BalancerSupportGetEventArgs e)
        {
            log.Trace();
            if (ReportBalancerFailure("get the support data", e))
            {
                return;
            }
            // The response, its stream and the file are disposed in reverse order, and File.Create
            // overwrites any file already at the chosen path.
            using (var response = e.Response)
            using (var stream = response.GetResponseStream())
            using (var file = File.Create(balancerSupportFileName))
            {
                stream.CopyTo(file);
            }
            log.InfoFormat("Support data saved to {0}", balancerSupportFileName);
        }

        /// <summary>
        /// Shows the error of a failed balancer request; true when it failed.
        /// </summary>
        private bool ReportBalancerFailure(string what, RestApiEventArgs e)
        {
            log.Trace();
            // Unlike ReportFailure, this checks only ExceptionOccured and does nothing about
            // credentials or certificates.
            if (!e.ExceptionOccured)
            {
                return false;
            }
            // For example, what "stop the load balancer" gives "Failed to stop the load balancer:
            // " followed by the exception message, used as both the log line and the message box
            // text.
            string caption = "Failed to " + what + ": " + e.HttpException.Message;
            log.Error(caption);
            // The message box takes the node's display name as its title and blocks until it is
            // dismissed.
            MessageBox.Show(caption, DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return true;
        }
    }
}
