/*
 * Connects the monitor levels view to the server's REST calls. The node owns a RestApiModel, hooks
 * the model's sending and receiving events for three requests to the base class handlers, and
 * raises each answer again as its own event with itself as the sender. The view's control reaches
 * the server through the node's two request methods. A successful level change leads back into a
 * new fetch of the logger list, so the control only has to redraw what it is given.
 */
using System;
using System.Reflection;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Levels
{
    /// <summary>
    /// The levels of the engine's monitor loggers, which decide what reaches the console.
    /// </summary>
    internal sealed class LevelsScopeNode : ScopeNodeBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One model per node carries all three request kinds, and its Received events are the only
        /// way answers reach this node.
        /// </summary>
        private readonly RestApiModel model;

        public event EventHandler<LogMonitorLevelGetEventArgs> LogMonitorLevelGetReceived;
        public event EventHandler<RestApiEventArgs> LogMonitorLevelPutReceived;
        public event EventHandler<LogLevelValuesGetEventArgs> LogLevelValuesGetReceived;

        public LevelsScopeNode(ServerData serverData) : base(serverData, true)
        {
            log.Trace();
            DisplayName = "Levels";
            ImageId = (int)ImageType.PROPERTIES;

            model = new RestApiModel(serverData);
            model.LogMonitorLevelGetSending += OnRequestSending;
            model.LogMonitorLevelGetReceiving += OnRequestReceiving;
            model.LogMonitorLevelGetReceived += OnLogMonitorLevelGetReceived;
            model.LogMonitorLevelPutSending += OnRequestSending;
            model.LogMonitorLevelPutReceiving += OnRequestReceiving;
            model.LogMonitorLevelPutReceived += OnLogMonitorLevelPutReceived;
            model.LogLevelValuesGetSending += OnRequestSending;
            model.LogLevelValuesGetReceiving += OnRequestReceiving;
            model.LogLevelValuesGetReceived += OnLogLevelValuesGetReceived;

            // The form view pairs LevelsView with LevelsViewControl; it is the node's only view,
            // so index 0 is its default.
            ViewDescriptions.Add(new FormViewDescription
            {
                DisplayName = DisplayName,
                ViewType = typeof(LevelsView),
                ControlType = typeof(LevelsViewControl)
            });
            ViewDescriptions.DefaultIndex = 0;
        }

        /// <summary>
        /// Asks for the loggers with their levels, and for the level names the user can choose.
        /// </summary>
        public void LogMonitorLevelGetRequest()
        {
            log.Trace();
            // Both requests are sent from one call. The level names come back through
            // LogLevelValuesGetReceived and the logger list through LogMonitorLevelGetReceived,
            // and each is handled on its own.
            model.LogLevelValuesGetRequest();
            model.LogMonitorLevelGetRequest();
        }

        /// <summary>
        /// Sets a logger's level; the list is fetched again once the server took it.
        /// </summary>
        public void LogMonitorLevelPutRequest(string name, string level)
        {
            log.Trace();
            model.LogMonitorLevelPutRequest(name, level);
        }

        private void OnLogMonitorLevelGetReceived(object sender, LogMonitorLevelGetEventArgs e)
        {
            log.Trace();
            // The delegate is copied to a local first, so a listener that unsubscribes between the
            // null check and the call cannot leave a null to invoke.
            var handler = LogMonitorLevelGetReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnLogMonitorLevelPutReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();
            var handler = LogMonitorLevelPutReceived;
            if (handler != null)
            {
                handler(this, e);
            }
            // The put answer carries no list, so on success the loggers are asked for again and
            // the new level shows up through LogMonitorLevelGetReceived; on failure nothing is
            // fetched.
            if (e.IsOk)
            {
                model.LogMonitorLevelGetRequest();
            }
        }

        /// <summary>
        /// A server that does not answer the request gets the default level table.
        /// </summary>
        private void OnLogLevelValuesGetReceived(object sender, LogLevelValuesGetEventArgs e)
        {
            log.Trace();
            if (!e.IsOk || e.ResponseData == null)
            {
                log.Warn("LogLevelValuesGet failed, the default level values are used");
                // The event args are changed in place before they are forwarded, so listeners get
                // the default table instead of the failed answer's null data.
                e.ResponseData = LogLevelValuesGet.DefaultValues;
            }
            var handler = LogLevelValuesGetReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
