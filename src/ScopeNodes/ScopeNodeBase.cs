using System;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes
{
    /// <summary>
    /// Base of the snap-in's nodes: each belongs to one server. An action's Tag is the
    /// System.Action it runs.
    /// </summary>
    internal abstract class ScopeNodeBase : ScopeNode
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected ScopeNodeBase(ServerData serverData, bool hideExpandIcon = false) : base(hideExpandIcon)
        {
            ServerData = serverData;
        }

        public ServerData ServerData { get; private set; }

        /// <summary>
        /// The node's image, selected or not.
        /// </summary>
        public int ImageId
        {
            get { return ImageIndex; }
            set
            {
                ImageIndex = value;
                SelectedImageIndex = value;
            }
        }

        /// <summary>
        /// Asks the server again for what the node shows.
        /// </summary>
        public virtual void Refresh()
        {
            log.Trace();
        }

        /// <summary>
        /// Expanding a node fetches what its children show.
        /// </summary>
        protected override void OnExpand(AsyncStatus status)
        {
            log.Trace();
            Refresh();
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            log.Trace();
            Refresh();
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
        /// The node is going away, with its server or the console: each node of the subtree
        /// releases what it holds on the server.
        /// </summary>
        public virtual void Shutdown()
        {
            log.Trace();
            foreach (var child in Children)
            {
                var node = child as ScopeNodeBase;
                if (node != null)
                {
                    node.Shutdown();
                }
            }
        }

        /// <summary>
        /// Hands an answer on to the node's own event, when anybody listens.
        /// </summary>
        protected void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            log.Trace();
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Shows that a request is under way.
        /// </summary>
        protected void OnRequestSending(object sender, EventArgs e)
        {
            log.Trace();
            Cursor.Current = Cursors.AppStarting;
        }

        protected void OnRequestReceiving(object sender, EventArgs e)
        {
            log.Trace();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// The server's saved data changed: the console file needs saving.
        /// </summary>
        public void MarkServerDataAsChanged(object sender, EventArgs e)
        {
            log.Trace();
            if (SnapIn != null)
            {
                SnapIn.IsModified = true;
            }
        }
    }
}
