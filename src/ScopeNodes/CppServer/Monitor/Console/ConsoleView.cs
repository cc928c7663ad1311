/*
 * MMC form view that shows a console scope node's output in its hosted control. On initialization
 * it takes the control and the owning scope node, subscribes to the node's message and clear
 * events, and passes the control's server-data changes back to the node. Shutdown detaches the two
 * node events. Incoming messages and clear requests are forwarded to the control when it is
 * present.
 */
using System;
using System.Reflection;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console.Log4cplus;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console
{
    internal sealed class ConsoleView : FormView
    {
        private ConsoleScopeNode parentScopeNode;
        private ConsoleViewControl viewControl;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();

            base.OnInitialize(status);

            // Either cast yields null if the view is hosted with another control or node type, so
            // each later use checks for null first.
            viewControl = Control as ConsoleViewControl;
            parentScopeNode = ScopeNode as ConsoleScopeNode;

            // Without a ConsoleScopeNode nothing is wired, so the view shows no messages and the
            // control gets no server data.
            if (parentScopeNode != null)
            {
                // Subscribed here and removed again at shutdown.
                parentScopeNode.MessageAppended += OnMessageAppended;
                parentScopeNode.ClearClicked += OnClearClicked;

                if (viewControl != null)
                {
                    viewControl.ServerData = parentScopeNode.ServerData;
                    viewControl.ServerDataChanged += parentScopeNode.MarkServerDataAsChanged;
                    viewControl.InitContextMenu();
                }
            }
        }

        protected override void OnShutdown(SyncStatus status)
        {
            log.Trace();
            if (parentScopeNode != null)
            {
                // Detaching here stops the scope node from invoking this view's handlers after the
                // view closes.
                parentScopeNode.MessageAppended -= OnMessageAppended;
                parentScopeNode.ClearClicked -= OnClearClicked;
            }
            base.OnShutdown(status);
        }

        private void OnClearClicked(object sender, EventArgs e)
        {
            log.Trace();
            if (viewControl != null)
            {
                viewControl.Clear();
            }
        }

        private void OnMessageAppended(object sender, ConsoleAppenderMessageEventArgs e)
        {
            log.Trace();

            if (viewControl != null)
            {
                viewControl.Log(e.Message, e.Color);
            }
        }
    } //end class
}
