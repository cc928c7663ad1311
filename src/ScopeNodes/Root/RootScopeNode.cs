using System.Collections.Generic;
using System.Reflection;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server;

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
    }
}
