using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.Root.Discover;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.Root
{
    /// <summary>
    /// The snap-in's root: one child per saved server.
    /// </summary>
    internal sealed class RootScopeNode : ScopeNode
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public RootScopeNode()
        {
            log.Trace();
            DisplayName = "JalreTec Management Console";
            ImageIndex = SelectedImageIndex = (int)ImageType.ROOT;
            HelpTopic = "legmc.chm::/concepts/con_lmc_noderoot.htm";

            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Add Server", "Add a server to the list", (int)ImageType.ADD_ICON, new System.Action(OnAddServerClick)));
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Edit Server List", "Reorder or remove servers", (int)ImageType.PROPERTIES, new System.Action(OnEditServerListClick)));
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Discover Local Engines", "Add the engines running on this machine", (int)ImageType.FIND, new System.Action(OnDiscoverClick)));
        }

        protected override void OnAction(Microsoft.ManagementConsole.Action action, AsyncStatus status)
        {
            log.Trace();
            var handler = action.Tag as System.Action;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// The servers in the order of the child nodes.
        /// </summary>
        public List<ServerData> ServerList
        {
            get
            {
                var list = new List<ServerData>();
                foreach (var child in Children)
                {
                    var serverNode = child as ServerScopeNode;
                    if (serverNode != null)
                    {
                        list.Add(serverNode.ServerData);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Replaces the server nodes with one node per server of the list, in its order.
        /// </summary>
        public void SetServerList(List<ServerData> serverList)
        {
            log.Trace();
            Children.Clear();
            foreach (var serverData in serverList)
            {
                Children.Add(new ServerScopeNode(serverData));
            }
        }

        /// <summary>
        /// Adds a node for the server; the console file then needs saving.
        /// </summary>
        internal void AddServer(ServerData serverData)
        {
            log.Trace();
            Children.Add(new ServerScopeNode(serverData));
            SnapIn.IsModified = true;
        }

        /// <summary>
        /// Keeps the nodes of the servers in the list, in its order; the others are shut down.
        /// </summary>
        internal void ApplyServerList(List<ServerData> serverList)
        {
            log.Trace();
            var nodes = Children.Cast<ScopeNode>().OfType<ServerScopeNode>().ToList();
            foreach (var node in nodes)
            {
                Children.Remove(node);
                if (!serverList.Contains(node.ServerData))
                {
                    node.Shutdown();
                }
            }
            foreach (var serverData in serverList)
            {
                Children.Add(nodes.First(n => n.ServerData == serverData));
            }
            SnapIn.IsModified = true;
        }

        private void OnAddServerClick()
        {
            log.Trace();
            using (var dialog = new AddServerDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    AddServer(dialog.ToServerData());
                }
            }
        }

        private void OnEditServerListClick()
        {
            log.Trace();
            using (var dialog = new EditServerListDialog(this, ServerList))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    ApplyServerList(dialog.ResultList);
                }
            }
        }

        /// <summary>
        /// Discovers on this thread, so that a failure of its Windows calls is thrown out of the
        /// action for the console to report (a worker's failure would only reach its completion
        /// handler, and Mono drops what that throws).
        /// </summary>
        private void OnDiscoverClick()
        {
            log.Trace();
            DiscoverLegauiteEngines.DiscoverCompleted = OnDiscoverCompleted;
            DiscoverLegauiteEngines.Discover(ServerList, false);
        }

        /// <summary>
        /// The synchronous discovery passes no arguments.
        /// </summary>
        private void OnDiscoverCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            log.Trace();
            foreach (var serverData in DiscoverLegauiteEngines.DiscoveredServers)
            {
                AddServer(serverData);
            }
        }
    }
}
