/*
 * Streams the engine's log into the console view. On the first Refresh it starts a
 * ConsoleAppenderListener on a free local port and registers a viewer, named after this machine
 * and that port, with the engine. Each later Refresh registers the same name and port again. Lines
 * from the listener are re-raised as MessageAppended, and the Clear action raises ClearClicked.
 * Shutdown unregisters the viewer and stops the listener, so a later Refresh would start a new
 * listener on a new port.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console.Log4cplus;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console
{
    /// <summary>
    /// The engine's live log: the node registers itself with the engine as a log viewer and passes
    /// on each line it receives to its ConsoleView.
    /// </summary>
    internal sealed class ConsoleScopeNode : ScopeNodeBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly RestApiModel model;
        /// <summary>
        /// Created by the first Refresh and set back to null by Shutdown; its port stays fixed
        /// while it runs.
        /// </summary>
        private ConsoleAppenderListener listener;
        /// <summary>
        /// For example, machine WS01 with listener port 50123 gives "WS01-50123". The same name is
        /// used later to remove the viewer.
        /// </summary>
        private string viewerName;

        public event EventHandler<ConsoleAppenderMessageEventArgs> MessageAppended;
        public event EventHandler ClearClicked;

        public ConsoleScopeNode(ServerData serverData) : base(serverData, true)
        {
            log.Trace();
            DisplayName = "Console";
            ImageId = (int)ImageType.MONITOR;
            EnabledStandardVerbs = StandardVerbs.Refresh;

            model = new RestApiModel(serverData);
            model.LogViewerAddPostSending += OnRequestSending;
            model.LogViewerAddPostReceiving += OnRequestReceiving;
            model.LogViewerAddPostReceived += OnLogViewerAddPostReceived;
            model.LogViewerRemoveDeleteSending += OnRequestSending;
            model.LogViewerRemoveDeleteReceiving += OnRequestReceiving;
            model.LogViewerRemoveDeleteReceived += OnLogViewerRemoveDeleteReceived;

            ViewDescriptions.Add(new FormViewDescription
            {
                DisplayName = DisplayName,
                ViewType = typeof(ConsoleView),
                ControlType = typeof(ConsoleViewControl)
            });
            ViewDescriptions.DefaultIndex = 0;

            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Clear", "Clear the console", (int)ImageType.DELETE_ICON, new System.Action(OnClearClick)));
        }

        /// <summary>
        /// Starts listening the first time, then (again) registers the listener with the engine;
        /// the engine replaces an earlier connection of the same viewer.
        /// </summary>
        public override void Refresh()
        {
            log.Trace();
            if (listener == null)
            {
                // The listener is started here, so lines are posted back through whatever
                // synchronization context is current during Refresh.
                listener = new ConsoleAppenderListener(ServerData);
                listener.MessageAppended += OnMessageAppended;
                listener.Start();
                // The name is formed after Start because Port is only known once the listener is
                // bound.
                viewerName = Environment.MachineName + "-" + listener.Port;
            }
            // This is sent on every Refresh with the same name and port, not only when the
            // listener is first created.
            model.LogViewerAddPostRequest(viewerName, listener.Port);
        }

        /// <summary>
        /// Removes the viewer from the engine and stops listening.
        /// </summary>
        public override void Shutdown()
        {
            log.Trace();
            // The base shutdown runs first. The viewer is then unregistered, unhooked and stopped,
            // in that order.
            base.Shutdown();
            if (listener != null)
            {
                // The remove request is sent while the listener still runs; its result is only
                // logged.
                model.LogViewerRemoveDeleteRequest(viewerName);
                listener.MessageAppended -= OnMessageAppended;
                listener.Stop();
                // Cleared so that a later Refresh creates and registers a new listener.
                listener = null;
            }
        }

        private void OnLogViewerAddPostReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();
            if (e.ExceptionOccured)
            {
                // The server's response body is preferred as the reason, with the HTTP exception
                // message as the fallback.
                string caption = "Failed to connect the console to the server: " + (e.ExceptionBody ?? e.HttpException.Message);
                log.Error(caption);
                MessageBox.Show(caption, "Console", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void OnLogViewerRemoveDeleteReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();
            if (e.ExceptionOccured)
            {
                // A failed removal is only logged, with no message box, because it happens during
                // shutdown.
                log.ErrorFormat("LogViewerRemoveDelete HttpException: {0}", e.HttpException.Message);
            }
        }

        private void OnMessageAppended(object sender, ConsoleAppenderMessageEventArgs e)
        {
            log.Trace();
            var handler = MessageAppended;
            if (handler != null)
            {
                // Re-raised with this node as the sender, on the thread the listener delivered it
                // on.
                handler(this, e);
            }
        }

        private void OnClearClick()
        {
            log.Trace();
            var handler = ClearClicked;
            if (handler != null)
            {
                // The node keeps no console text itself; clearing is left to whoever handles this
                // event.
                handler(this, EventArgs.Empty);
            }
        }
    }
}
