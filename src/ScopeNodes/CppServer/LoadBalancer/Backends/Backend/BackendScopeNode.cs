/*
 * Represents one load balancer backend as a scope node. Update writes its row values, Refresh asks
 * the balancer for this backend again, and the Stop and Restart actions post commands naming
 * ServerData.BackendId. Its balancer requests go through a private RestApiModel built from a copy
 * of the connection settings, while the engine children get the node's own ServerData. Sending and
 * receiving for every request go to the shared base handlers, and each Received event has its own
 * handler here. A stop or restart answer, failed or not, makes the parent backends node fetch its
 * list again.
 */
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Backends.Backend
{
    /// <summary>
    /// One backend of a load balancer: its row in the backends list, Stop and Restart, and the
    /// engine children, whose requests carry its ServerData.BackendId.
    /// </summary>
    internal sealed class BackendScopeNode : ScopeNodeBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Built from balancerData rather than the node's ServerData, so its requests are addressed
        /// to the balancer itself.
        /// </summary>
        private RestApiModel model;

        public BackendScopeNode(ServerData serverData, int imageId) : base(serverData)
        {
            log.Trace();
            ImageId = imageId;
            EnabledStandardVerbs = StandardVerbs.Refresh;

            // The balancer's own requests go without the backend id: with it, the balancer would
            // hand them to the backend.
            var balancerData = new ServerData();
            // Only the connection JSON and the two certificate flags are copied from the backend's
            // ServerData; nothing else is set on the copy, the backend id included.
            balancerData.JsonData = serverData.JsonData;
            balancerData.IsCertVerified = serverData.IsCertVerified;
            balancerData.IsCertWarned = serverData.IsCertWarned;
            model = new RestApiModel(balancerData);

            // All three requests share the base class's sending and receiving handlers; only their
            // Received events are handled differently.
            model.BalancerBackendGetSending += OnRequestSending;
            model.BalancerBackendsStopPostSending += OnRequestSending;
            model.BalancerBackendsRestartPostSending += OnRequestSending;

            model.BalancerBackendGetReceiving += OnRequestReceiving;
            model.BalancerBackendsStopPostReceiving += OnRequestReceiving;
            model.BalancerBackendsRestartPostReceiving += OnRequestReceiving;

            model.BalancerBackendGetReceived += OnBalancerBackendGetReceived;
            // Stop and restart share one handler, and the lambda supplies the verb for the error
            // text. For example, a failed restart reads "Failed to restart backend ...".
            model.BalancerBackendsStopPostReceived += (s, e) => OnBackendCommandReceived("stop", e);
            model.BalancerBackendsRestartPostReceived += (s, e) => OnBackendCommandReceived("restart", e);

            // The ImageType values are cast to the action's image index.
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Stop", "Stop this backend", (int)ImageType.STOP_ICON, new System.Action(OnStopClick)));
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Restart", "Restart this backend", (int)ImageType.RESTART_ICON, new System.Action(OnRestartClick)));

            // The engine children are built from the node's own ServerData, so unlike this node's
            // model, their requests carry BackendId.
            ServerScopeNode.AddEngineChildren(Children, ServerData);
        }

        /// <summary>
        /// Each Update sets this to true; nothing in this class sets it back to false.
        /// </summary>
        public bool UpdatedTag { get; set; }

        /// <summary>
        /// The backend's values in BackendsView's columns after Name.
        /// </summary>
        public void Update(BalancerBackendsGet.JsonBackend backend)
        {
            log.Trace();
            DisplayName = backend.eid;
            // The list is cleared first, so each update replaces the six values rather than
            // appending to them. The eid is both the node name and the second column, after the
            // numeric id.
            SubItemDisplayNames.Clear();
            SubItemDisplayNames.AddRange(new[]
            {
                backend.id.ToString(),
                backend.eid,
                backend.address,
                backend.clients.ToString(),
                backend.bytes_received.ToString(),
                backend.bytes_sent.ToString()
            });
            UpdatedTag = true;
        }

        public override void Refresh()
        {
            log.Trace();
            // The answer arrives later in OnBalancerBackendGetReceived, which calls Update.
            model.BalancerBackendGetRequest(ServerData.BackendId.ToString());
        }

        private void OnBalancerBackendGetReceived(object sender, BalancerBackendGetEventArgs e)
        {
            log.Trace();
            // A failed request (logged by the request) has no data: the row stays as it was.
            if (e.ResponseData == null || e.ResponseData.backend == null)
            {
                log.Error("BalancerBackendGet: no backend");
                return;
            }
            Update(e.ResponseData.backend);
        }

        private void OnStopClick()
        {
            log.Trace();
            // The answer goes to OnBackendCommandReceived, which also triggers the list refresh.
            model.BalancerBackendsStopPostRequest(ServerData.BackendId.Value);
        }

        private void OnRestartClick()
        {
            log.Trace();
            model.BalancerBackendsRestartPostRequest(ServerData.BackendId.Value);
        }

        /// <summary>
        /// Reports a failed stop or restart; then the backends list is fetched again.
        /// </summary>
        private void OnBackendCommandReceived(string command, RestApiEventArgs e)
        {
            log.Trace();
            if (e.ExceptionOccured)
            {
                // For example, if a stop of node "B1" fails with "Not Found", the caption reads
                // "Failed to stop backend B1: Not Found".
                string caption = "Failed to " + command + " backend " + DisplayName + ": " + e.HttpException.Message;
                log.Error(caption);
                MessageBox.Show(caption, "Backend", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // The refresh runs whether or not the command failed. If this node is not under a
            // BackendsScopeNode, nothing is refreshed.
            var parent = Parent as BackendsScopeNode;
            if (parent != null)
            {
                parent.Refresh();
            }
        }
    }
}
