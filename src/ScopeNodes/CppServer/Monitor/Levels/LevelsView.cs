/*
 * A form view that connects a levels scope node with its control. On initialize it subscribes to
 * the node's three reply events and hands itself to the control. The handlers pass each reply on
 * to the control, and the control's get and put requests go through the view to the node. OnShow
 * starts a level fetch each time the view is shown, and OnShutdown removes the subscriptions.
 */
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;
using System.Reflection;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Levels
{
#pragma warning disable 0108
    internal sealed class LevelsView : FormView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private LevelsScopeNode parentScopeNode;
        private ILevelsViewControl viewControl;

        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();
            base.OnInitialize(status);

            // If ScopeNode is not a LevelsScopeNode, parentScopeNode stays null. Every
            // subscription and request below is then skipped without error.
            parentScopeNode = ScopeNode as LevelsScopeNode;
            if (parentScopeNode != null)
            {
                // Subscribed once per initialization and removed again at shutdown.
                parentScopeNode.LogMonitorLevelGetReceived += OnLogMonitorLevelGetReceived;
                parentScopeNode.LogMonitorLevelPutReceived += OnLogMonitorLevelPutReceived;
                parentScopeNode.LogLevelValuesGetReceived += OnLogLevelValuesGetReceived;
            }

            // If the control does not implement ILevelsViewControl, viewControl stays null and
            // every reply the handlers receive is dropped.
            viewControl = Control as ILevelsViewControl;
            if (viewControl != null)
            {
                // Gives the control a back-reference, so it can reach the view's public request
                // methods.
                viewControl.View = this;
            }
        }

        protected override void OnShutdown(SyncStatus status)
        {
            log.Trace();
            if (parentScopeNode != null)
            {
                // Without these removals the node's events would keep a reference to this view and
                // still call its handlers after shutdown.
                parentScopeNode.LogMonitorLevelGetReceived -= OnLogMonitorLevelGetReceived;
                parentScopeNode.LogMonitorLevelPutReceived -= OnLogMonitorLevelPutReceived;
                parentScopeNode.LogLevelValuesGetReceived -= OnLogLevelValuesGetReceived;
            }
            base.OnShutdown(status);
        }

        public void LogMonitorLevelGetRequest()
        {
            log.Trace();
            if (parentScopeNode != null)
            {
                parentScopeNode.LogMonitorLevelGetRequest();
            }
        }

        /// <summary>
        /// Passes the logger name and the new level to the node unchanged; the reply comes back
        /// through OnLogMonitorLevelPutReceived.
        /// </summary>
        public void LogMonitorLevelPutRequest(string name, string level)
        {
            log.Trace();
            if (parentScopeNode != null)
            {
                parentScopeNode.LogMonitorLevelPutRequest(name, level);
            }
        }

        protected override void OnShow()
        {
            log.Trace();
            // Fetches the levels on every show, so the control gets a current reply each time the
            // view appears.
            LogMonitorLevelGetRequest();
        }

        private void OnLogMonitorLevelGetReceived(object sender, LogMonitorLevelGetEventArgs e)
        {
            log.Trace();
            if (viewControl != null)
            {
                viewControl.OnLogMonitorLevelGetReceived(sender, e);
            }
        }

        private void OnLogMonitorLevelPutReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();
            if (viewControl != null)
            {
                viewControl.OnLogMonitorLevelPutReceived(sender, e);
            }
        }

        private void OnLogLevelValuesGetReceived(object sender, LogLevelValuesGetEventArgs e)
        {
            log.Trace();
            if (viewControl != null)
            {
                viewControl.OnLogLevelValuesGetReceived(sender, e);
            }
        }
    }
#pragma warning restore
}
