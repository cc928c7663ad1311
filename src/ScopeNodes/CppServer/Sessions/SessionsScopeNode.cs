using System;
using System.Linq;
using System.Reflection;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Sessions;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions
{
    /// <summary>
    /// Lists the engine's sessions from its session table, one child node per row, with each
    /// session's TIP recording state.
    /// </summary>
    internal sealed class SessionsScopeNode : ScopeNodeBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly RestApiModel model;

        public SessionsScopeNode(ServerData serverData) : base(serverData)
        {
            log.Trace();

            model = new RestApiModel(serverData);
            Columns = new string[0];

            DisplayName = "Sessions";
            ImageId = (int)ImageType.SESSION;
            EnabledStandardVerbs = StandardVerbs.Refresh;

            model.SessionsTableGetSending += OnRequestSending;
            model.LogTipStatusGetSending += OnRequestSending;

            model.SessionsTableGetReceiving += OnRequestReceiving;
            model.LogTipStatusGetReceiving += OnRequestReceiving;

            model.SessionsTableGetReceived += OnSessionsTableGetReceived;
            model.LogTipStatusGetReceived += OnLogTipStatusGetReceived;

            ViewDescriptions.Add(new MmcListViewDescription { DisplayName = DisplayName, ViewType = typeof(SessionsView) });
            ViewDescriptions.DefaultIndex = 0;
        }

        /// <summary>
        /// The column titles of the last session table; the first is the sessions' id.
        /// </summary>
        public string[] Columns { get; private set; }

        public event EventHandler ColumnsChanged;

        public override void Refresh()
        {
            log.Trace();
            // The children change when the table arrives, in OnSessionsTableGetReceived.
            model.SessionsTableGetRequest();
        }

        private void OnSessionsTableGetReceived(object sender, SessionsTableGetEventArgs e)
        {
            log.Trace();

            if (e.ExceptionOccured)
            {
                log.ErrorFormat("SessionsTableGet HttpException: {0}", e.HttpException.Message);
                return;
            }

            var table = e.ResponseData;
            if (table == null || table.columns == null || table.rows == null)
            {
                log.Error("SessionsTableGet ResponseData has no columns or rows");
                return;
            }

            if (!Columns.SequenceEqual(table.columns))
            {
                Columns = table.columns;
                var handler = ColumnsChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }

            UpdateSessions(table.rows);

            // The recording state of the sessions now listed.
            model.LogTipStatusGetRequest();
        }

        private void OnLogTipStatusGetReceived(object sender, LogTipStatusGetEventArgs e)
        {
            log.Trace();

            if (e.ExceptionOccured || e.ResponseData == null || e.ResponseData.sessions == null)
            {
                log.Error("LogTipStatusGet failed or returned no sessions");
                return;
            }

            foreach (var session in e.ResponseData.sessions)
            {
                var node = FindSession(session.id);
                if (node != null)
                {
                    node.Recording = session.recording;
                }
            }
        }

        /// <summary>
        /// Merges the rows into Children by session id (the first value of a row): existing nodes
        /// are updated, new ids added, and nodes whose id is no longer listed removed.
        /// </summary>
        private void UpdateSessions(string[][] rows)
        {
            log.Trace();

            foreach (SessionScopeNode child in Children)
            {
                child.UpdatedTag = false;
            }

            foreach (var row in rows)
            {
                var node = FindSession(row[0]);
                if (node == null)
                {
                    node = new SessionScopeNode(ServerData, row[0]);
                    Children.Add(node);
                }
                node.Update(row);
            }

            // Backwards, so that RemoveAt does not shift the children still to be visited.
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                if (!((SessionScopeNode)Children[i]).UpdatedTag)
                {
                    Children.RemoveAt(i);
                }
            }
        }

        private SessionScopeNode FindSession(string sessionId)
        {
            return Children.Cast<SessionScopeNode>().FirstOrDefault(node => node.SessionId == sessionId);
        }
    }
}
