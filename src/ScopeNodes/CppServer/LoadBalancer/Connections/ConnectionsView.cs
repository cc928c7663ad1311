/*
 * Form view that shows a load balancer's connections for its ConnectionsScopeNode. On initialize
 * it subscribes to the node's BalancerConnectionsGetReceived event and sets the
 * ConnectionsViewControl's View back to itself. Each received event is then forwarded to that
 * control, and the subscription is removed on shutdown. Showing the view asks the node to refresh,
 * and stop requests for a connection id are passed on to the node.
 */
using log4net;
using Microsoft.ManagementConsole;
using System.Reflection;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Connections
{
    internal sealed class ConnectionsView : FormView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Stays null when the view's scope node is not a ConnectionsScopeNode; every member except
        /// OnShow checks for that.
        /// </summary>
        private ConnectionsScopeNode parentScopeNode;
        private ConnectionsViewControl viewControl;

        /// <summary>
        /// Null until OnInitialize has found a ConnectionsScopeNode parent.
        /// </summary>
        public ServerData ServerData
        {
            get
            {
                return (this.parentScopeNode != null) ? this.parentScopeNode.ServerData : null;
            }
        }

        public void BalancerConnectionsStopPostRequest(long id)
        {
            log.Trace();

            // Do actual stop post request
            if (this.parentScopeNode != null)
            {
                this.parentScopeNode.BalancerConnectionsStopPostRequest(id);
            }
        }

        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();

            // The base call comes first so that ScopeNode and Control are available for the casts
            // below.
            base.OnInitialize(status);

            // Hook up events
            this.parentScopeNode = this.ScopeNode as ConnectionsScopeNode;
            if (this.parentScopeNode != null)
            {
                this.parentScopeNode.BalancerConnectionsGetReceived += this.OnBalancerConnectionsGetReceived;
            }

            this.viewControl = this.Control as ConnectionsViewControl;
            if (this.viewControl != null)
            {
                // Load controls
                this.viewControl.View = this;
            }
        }

        protected override void OnShutdown(SyncStatus status)
        {
            log.Trace();
            if (this.parentScopeNode != null)
            {
                // Removing the handler drops the node's reference to this view, so the node stops
                // raising events into a view that has shut down.
                this.parentScopeNode.BalancerConnectionsGetReceived -= this.OnBalancerConnectionsGetReceived;
            }
            base.OnShutdown(status);
        }

        protected override void OnShow()
        {
            log.Trace();

            // Refresh the view
            this.parentScopeNode.Refresh();
        }

        private void OnBalancerConnectionsGetReceived(object sender, BalancerConnectionsGetEventArgs e)
        {
            log.Trace();

            // Events that arrive when the control is not a ConnectionsViewControl are dropped.
            if (this.viewControl != null)
            {
                this.viewControl.OnBalancerConnectionsGetReceived(sender, e);
            }
        }
    }
}
