/*
 * Shows the load balancer's status, statistics and sessions in a PropertyViewControl. On
 * initialize it subscribes to the parent ServerScopeNode's three events and asks that node to
 * refresh; on shutdown it unsubscribes. Each answer replaces only its own cached response, and
 * every answer redraws the whole control from all three caches. Sections therefore appear as their
 * answers arrive but always keep the same order. A failed answer leaves its section's previous
 * data in place.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer
{
    /// <summary>
    /// The load balancer's view: its status, statistics and sessions, in that order.
    /// </summary>
    internal sealed class LoadBalancerView : FormView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null when the view is hosted under another node type. The handlers are then never
        /// attached, and the view stays empty.
        /// </summary>
        private ServerScopeNode parentScopeNode;
        private PropertyViewControl viewControl;

        // The three answers come one by one; each redraws the whole list from the latest of each.
        private BalancerStatusGet.JsonResponse balancerStatus;
        private BalancerStatsGet.JsonResponse balancerStats;
        private BalancerSessionsGet.JsonResponse balancerSessions;

        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();
            base.OnInitialize(status);

            parentScopeNode = ScopeNode as ServerScopeNode;
            viewControl = Control as PropertyViewControl;
            if (viewControl != null)
            {
                // Sorting is off so that rows stay in the order ShowData adds them, with each
                // header before its values.
                viewControl.Sorting = SortOrder.None;
            }
            if (parentScopeNode != null)
            {
                // The subscriptions come before RefreshLoadBalancer so that none of its answers is
                // missed.
                parentScopeNode.LoadBalancerStatusReceived += OnStatusReceived;
                parentScopeNode.LoadBalancerStatsReceived += OnStatsReceived;
                parentScopeNode.LoadBalancerSessionsReceived += OnSessionsReceived;
                parentScopeNode.RefreshLoadBalancer();
            }
        }

        protected override void OnShutdown(SyncStatus status)
        {
            log.Trace();
            if (parentScopeNode != null)
            {
                // Detaching stops the parent's events from reaching this view after shutdown.
                parentScopeNode.LoadBalancerStatusReceived -= OnStatusReceived;
                parentScopeNode.LoadBalancerStatsReceived -= OnStatsReceived;
                parentScopeNode.LoadBalancerSessionsReceived -= OnSessionsReceived;
            }
            base.OnShutdown(status);
        }

        // A failed request has no data: the rows stay as they were.
        private void OnStatusReceived(object sender, BalancerStatusGetEventArgs e)
        {
            log.Trace();
            balancerStatus = e.ResponseData ?? balancerStatus;
            ShowData();
        }

        private void OnStatsReceived(object sender, BalancerStatsGetEventArgs e)
        {
            log.Trace();
            balancerStats = e.ResponseData ?? balancerStats;
            ShowData();
        }

        private void OnSessionsReceived(object sender, BalancerSessionsGetEventArgs e)
        {
            log.Trace();
            balancerSessions = e.ResponseData ?? balancerSessions;
            ShowData();
        }

        private void ShowData()
        {
            log.Trace();
            if (viewControl == null)
            {
                return;
            }
            // The control is cleared and rebuilt on each answer, so no section is ever added
            // twice.
            viewControl.Clear();
            if (balancerStatus != null)
            {
                // The third argument marks a section header row, whose value column is left empty.
                viewControl.Add("Status", string.Empty, true);
                viewControl.Add("Host name", balancerStatus.hostname, false);
                viewControl.Add("User name", balancerStatus.username, false);
                viewControl.Add("OS", balancerStatus.os, false);
                viewControl.Add("Hardware concurrency", balancerStatus.hardware_concurrency.ToString(), false);
                viewControl.Add("I/O notification", balancerStatus.io_event_notification, false);
            }
            if (balancerStats != null)
            {
                viewControl.Add("Statistics", string.Empty, true);
                viewControl.Add("Connections total", balancerStats.connections_total.ToString(), false);
                viewControl.Add("Connections current", balancerStats.connections_current.ToString(), false);
                viewControl.Add("Bytes received", balancerStats.bytes_received.ToString(), false);
                viewControl.Add("Bytes sent", balancerStats.bytes_sent.ToString(), false);
                viewControl.Add("Requests", balancerStats.requests.ToString(), false);
                // The uptime is in seconds. For example, 93784 is shown as "1.02:03:04".
                viewControl.Add("Uptime", TimeSpan.FromSeconds(balancerStats.uptime).ToString(), false);
            }
            // A missing sessions array hides the section. An empty array still shows the header,
            // with a count of 0.
            if (balancerSessions != null && balancerSessions.sessions != null)
            {
                viewControl.Add("Sessions", balancerSessions.sessions.Length.ToString(), true);
                foreach (var session in balancerSessions.sessions)
                {
                    // Each session becomes one row named by its id. The value holds the backend
                    // eid and id, the client address and the start time, as in "backend B1 (2),
                    // client ..., started ...".
                    viewControl.Add(session.id, string.Format("backend {0} ({1}), client {2}, started {3}",
                        session.eid, session.backend_id, session.client_address, session.start_time), false);
                }
            }
        }
    }
}
