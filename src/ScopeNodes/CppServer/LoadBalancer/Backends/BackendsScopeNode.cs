/*
 * Shows the balancer's backends as child scope nodes and keeps them in step with the server.
 * Refresh sends a backends GET through a private REST model. The reply handler checks for failures
 * and missing data, then UpdateBackends clears every child's UpdatedTag, updates or creates one
 * node per listed backend and removes the children left unflagged. The Start action posts a start
 * request, and a successful start triggers Refresh. Find Session fetches the sessions table and
 * shows it in a dialog.
 */
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Backends.Backend;

using Microsoft.ManagementConsole;
using System;
using System.Windows.Forms;


namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Backends
{
    internal sealed class BackendsScopeNode : ScopeNodeBase
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This node creates and owns the model, and its events are wired once in the constructor,
        /// so every reply reaches this node through the handlers below.
        /// </summary>
        private RestApiModel model;

        public BackendsScopeNode(ServerData serverData) : base(serverData)
        {
            log.Trace();

            model = new RestApiModel(serverData);

            // properties
            DisplayName = "Backends";
            ImageId = (int)ImageType.BACKENDS;
            EnabledStandardVerbs = StandardVerbs.Print;

            // subscribe to model events
            model.BalancerBackendsGetSending      += OnRequestSending;
            model.BalancerBackendsStartPostSending    += OnRequestSending;
            model.BalancerSessionsTableGetSending += OnRequestSending;

            // All three requests share the same sending and receiving handlers, and each request
            // has its own received handler.
            model.BalancerBackendsGetReceiving      += OnRequestReceiving;
            model.BalancerBackendsStartPostReceiving    += OnRequestReceiving;
            model.BalancerSessionsTableGetReceiving += OnRequestReceiving;

            model.BalancerBackendsGetReceived      += OnBalancerBackendsGetReceived;
            model.BalancerBackendsStartPostReceived    += OnBalancerBackendsStartPostReceived;
            model.BalancerSessionsTableGetReceived += OnBalancerSessionsTableGetReceived;

            // create views
            var views = ViewDescriptions;
            var view = new MmcListViewDescription();
            view.DisplayName = DisplayName;
            view.ViewType = typeof(BackendsView);
            views.Add(view);
            // The single list view added here becomes the default one, at index 0.
            ViewDescriptions.DefaultIndex = 0;

            // build actions pane
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Find Session", "Find a session across all backends", (int)ImageType.FIND, new System.Action(OnFindSessionClick)));
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Start", "Start a new backend", (int)ImageType.START_ICON, new System.Action(OnStartClick)));
        }

        public override void Refresh()
        {
            log.Trace();
            model.BalancerBackendsGetRequest();
        }

        private void OnBalancerBackendsGetReceived(object sender, BalancerBackendsGetEventArgs e)
        {
            log.Trace();

            // Each check returns early without calling UpdateBackends, so a failed or empty reply
            // leaves the current children as they are.
            if (e.ExceptionOccured)
            {
                log.ErrorFormat("BalancerBackendsGet HttpException: {0}", e.HttpException.Message);
                return;
            }

            var responseData = e.ResponseData;
            if (responseData == null)
            {
                log.Error("BalancerBackendsGet ResponseData is null");
                return;
            }

            if (responseData.backends == null)
            {
                log.Debug("BalancerBackendsGet ResponseData: field 'backends' is null");
                return;
            }

            // update the list of backends with response data
            UpdateBackends(e);
        }

        private void OnBalancerBackendsStartPostReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            if (e.ExceptionOccured)
            {
                string caption = "Failed to start a new backend: " + e.HttpException.Message;
                log.Error(caption);
                MessageBox.Show(caption, "Start backend", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // After a successful start the backend list is fetched again, and the new backend
            // appears once that GET reply arrives.
            Refresh();
        }

        private void OnBalancerSessionsTableGetReceived(object sender, BalancerSessionsTableGetEventArgs e)
        {
            log.Trace();

            // A failure or a missing table is only logged, and no dialog is shown.
            if (e.ExceptionOccured || e.ResponseData == null)
            {
                log.Error("BalancerSessionsTableGet failed or returned no data");
                return;
            }

            FindSessionDialog.SessionTable sessionTable = new FindSessionDialog.SessionTable();
            sessionTable.columns = e.ResponseData.columns;
            sessionTable.rows = e.ResponseData.rows;

            // display results to user
            FindSessionDialog dialog = new FindSessionDialog(ServerData, sessionTable);
            dialog.ShowDialog();
        }

        private void OnFindSessionClick()
        {
            log.Trace();

            model.BalancerSessionsTableGetRequest();
        }

        private void OnStartClick()
        {
            // start a new backend
            var dialog = new StartNewBackendDialog();
            // Only OK leads to a request; cancelling the dialog sends nothing.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                StartBackend(dialog.BackendEid);
            }
        }

        /// <summary>
        /// Asks the balancer to start a backend with this EID: what the Start dialog's OK does.
        /// </summary>
        internal void StartBackend(string eid)
        {
            log.Trace();
            model.BalancerBackendsStartPostRequest(eid);
        }

        private void UpdateBackends(BalancerBackendsGetEventArgs e)
        {
            log.Trace();

            BeforeUpdate();

            foreach (var backend in e.ResponseData.backends)
            {
                // check to see if the backend node with this id exists
                ScopeNode node = null;
                foreach (ScopeNode child in Children)
                {
                    // Tag holds the backend id set in MakeNewServerNode. The search is a linear
                    // scan of the children for each backend, so the work grows with backends times
                    // children.
                    if ((long)child.Tag == backend.id)
                    {
                        node = child;
                        break;
                    }
                }

                if (node == null)
                {
                    // A new backend gets a node whose image comes from the reply's server type,
                    // and an existing node is updated in place. Either way the node is touched
                    // only through Update, and AfterUpdate keeps it only if its UpdatedTag is true
                    // again by then.
                    Children.Add(MakeNewServerNode(backend, e.ServerType.ImageId));
                }
                else
                {
                    var baseNode = node as BackendScopeNode;
                    if (baseNode != null)
                    {
                        baseNode.Update(backend);
                    }
                }
            }

            AfterUpdate();
        }

        private BackendScopeNode MakeNewServerNode(BalancerBackendsGet.JsonBackend backend, int imageId)
        {
            log.Trace();

            // Each backend node gets its own ServerData with the backend id, and the JSON data and
            // certificate flags are carried over from this node.
            ServerData serverData = new ServerData();
            serverData.BackendId = backend.id;
            serverData.JsonData = ServerData.JsonData;
            serverData.IsCertVerified = ServerData.IsCertVerified;
            serverData.IsCertWarned = ServerData.IsCertWarned;
            // When a backend's server data goes offline, this whole list is refreshed.
            serverData.Offline += (o, args) => { Refresh(); };

            BackendScopeNode node = new BackendScopeNode(serverData, imageId);

            node.Update(backend);
            // Tag is the key that UpdateBackends matches on, so it has to be set on every node it
            // creates.
            node.Tag = backend.id;

            return node;
        }

        private void BeforeUpdate()
        {
            log.Trace();

            // The foreach casts every child to BackendScopeNode, so this node must hold only
            // backend nodes, or the cast throws.
            foreach (BackendScopeNode node in Children)
            {
                node.UpdatedTag = false;
            }
        }

        private void AfterUpdate()
        {
            log.Trace();

            // Walking from the end keeps the remaining indexes valid while items are removed. For
            // example, with children for ids 1, 2 and 3 and a reply that lists only 2 and 3, the
            // node for id 1 was not touched by Update in this pass and is removed.
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                // remove nodes which were not updated
                if (!((Children[i] as BackendScopeNode).UpdatedTag))
                {
                    Children.RemoveAt(i);
                }
            }
        }
    }
}
