/*
 * Scope node for the load balancer's connection list. Refresh requests the list, and the answer is
 * passed on unchanged through BalancerConnectionsGetReceived to any listener.
 * BalancerConnectionsStopPostRequest stops one connection by its id. Both requests share the base
 * progress handlers. A stop answer, failed or not, triggers a new list request, so listeners
 * receive the list as it is after the stop.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Connections
{
    /// <summary>
    /// The load balancer's connections: ConnectionsView lists them and stops one.
    /// </summary>
    internal sealed class ConnectionsScopeNode : ScopeNodeBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private RestApiModel model;

        /// <summary>
        /// Re-raised with this node as the sender; listeners receive every connection list answer,
        /// including failed ones.
        /// </summary>
        public event EventHandler<BalancerConnectionsGetEventArgs> BalancerConnectionsGetReceived;

        public ConnectionsScopeNode(ServerData serverData) : base(serverData, true)
        {
            log.Trace();
            model = new RestApiModel(serverData);

            DisplayName = "Connections";
            ImageId = (int)ImageType.CONNECTIONS;
            EnabledStandardVerbs = StandardVerbs.Refresh;

            model.BalancerConnectionsGetSending += OnRequestSending;
            model.BalancerConnectionsStopPostSending += OnRequestSending;

            model.BalancerConnectionsGetReceiving += OnRequestReceiving;
            model.BalancerConnectionsStopPostReceiving += OnRequestReceiving;

            model.BalancerConnectionsGetReceived += OnBalancerConnectionsGetReceived;
            model.BalancerConnectionsStopPostReceived += OnBalancerConnectionsStopPostReceived;

            // The node offers a single form view, ConnectionsView hosting a
            // ConnectionsViewControl, which is also the default.
            ViewDescriptions.Add(new FormViewDescription
            {
                DisplayName = DisplayName,
                ViewType = typeof(ConnectionsView),
                ControlType = typeof(ConnectionsViewControl)
            });
            ViewDescriptions.DefaultIndex = 0;
        }

        public override void Refresh()
        {
            log.Trace();
            model.BalancerConnectionsGetRequest();
        }

        /// <summary>
        /// The id is the one the connection list reported; the answer goes to
        /// OnBalancerConnectionsStopPostReceived.
        /// </summary>
        public void BalancerConnectionsStopPostRequest(long id)
        {
            log.Trace();
            model.BalancerConnectionsStopPostRequest(id);
        }

        private void OnBalancerConnectionsGetReceived(object sender, BalancerConnectionsGetEventArgs e)
        {
            log.Trace();
            // Copying the delegate keeps the null check and the call on the same handler list.
            // With no listeners, the answer is dropped.
            var handler = BalancerConnectionsGetReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Reports a failed stop with the server's reason; then the list is fetched again.
        /// </summary>
        private void OnBalancerConnectionsStopPostReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();
            if (e.ExceptionOccured)
            {
                // The server's response body is preferred as the reason, with the HTTP exception
                // message as the fallback.
                string caption = "Failed to stop the connection: " + (e.ExceptionBody ?? e.HttpException.Message);
                log.Error(caption);
                MessageBox.Show(caption, "Stop connection", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // This also refreshes after a successful stop, so the stopped connection drops out of
            // the next list.
            Refresh();
        }
    }
}
