using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Sessions;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session
{
    /// <summary>
    /// One session of the engine: its row of the session table as sub-items, an info view and a
    /// screen view; actions download its TIP record and turn its user log on or off.
    /// </summary>
    internal sealed class SessionScopeNode : ScopeNodeBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly RestApiModel model;
        private string[] row = new string[0];
        private bool? recording;

        public SessionScopeNode(ServerData serverData, string sessionId) : base(serverData, true)
        {
            log.Trace();

            model = new RestApiModel(serverData);
            SessionId = sessionId;

            DisplayName = sessionId;
            ImageId = (int)ImageType.SESSION;
            EnabledStandardVerbs = StandardVerbs.Refresh;

            model.SessionsInfoGetSending += OnRequestSending;
            model.SessionsXmlGetSending += OnRequestSending;
            model.LogUserlogConfigPutSending += OnRequestSending;
            model.LogTipStatusGetSending += OnRequestSending;

            model.SessionsInfoGetReceiving += OnRequestReceiving;
            model.SessionsXmlGetReceiving += OnRequestReceiving;
            model.LogUserlogConfigPutReceiving += OnRequestReceiving;
            model.LogTipStatusGetReceiving += OnRequestReceiving;

            model.SessionsInfoGetReceived += (sender, e) => Raise(InfoReceived, e);
            model.SessionsXmlGetReceived += (sender, e) => Raise(ScreenReceived, e);
            model.LogUserlogConfigPutReceived += OnLogUserlogConfigPutReceived;
            model.LogTipStatusGetReceived += OnLogTipStatusGetReceived;

            ViewDescriptions.Add(new FormViewDescription
            {
                DisplayName = "Info",
                ViewType = typeof(SessionInfoView),
                ControlType = typeof(PropertyViewControl)
            });
            ViewDescriptions.Add(new FormViewDescription
            {
                DisplayName = "Screen",
                ViewType = typeof(SessionScreenView),
                ControlType = typeof(WebBrowser)
            });
            ViewDescriptions.DefaultIndex = 0;

            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Download TIP record", "Download the session's TIP record as a zip file", (int)ImageType.DOWNLOAD_ICON, new System.Action(OnDownloadTipRecordClick)));
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Enable user log", "Turn the session's user log on", (int)ImageType.START_ICON, new System.Action(() => SetUserLog(true))));
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Disable user log", "Turn the session's user log off", (int)ImageType.STOP_ICON, new System.Action(() => SetUserLog(false))));
        }

        public string SessionId { get; private set; }

        /// <summary>
        /// Set by each update; the sessions node removes the nodes it did not update.
        /// </summary>
        public bool UpdatedTag { get; set; }

        /// <summary>
        /// The TIP recording state; null until the server has told it.
        /// </summary>
        public bool? Recording
        {
            get { return recording; }
            set
            {
                recording = value;
                ShowSubItems();
            }
        }

        public event EventHandler<SessionsInfoGetEventArgs> InfoReceived;
        public event EventHandler<SessionsXmlGetEventArgs> ScreenReceived;

        /// <summary>
        /// A leaf: its views ask for what they show when shown. (Asking here too would send each
        /// request twice, and the model reads an answer from its latest request.)
        /// </summary>
        protected override void OnExpand(AsyncStatus status)
        {
            log.Trace();
        }

        /// <summary>
        /// Asks again for the session's info and screen; the views show them as they arrive.
        /// </summary>
        public override void Refresh()
        {
            log.Trace();
            model.SessionsInfoGetRequest(SessionId);
            model.SessionsXmlGetRequest(SessionId);
        }

        public void Update(string[] row)
        {
            log.Trace();
            this.row = row;
            UpdatedTag = true;
            ShowSubItems();
        }

        /// <summary>
        /// The row's values after the first (the node's name), then the recording state.
        /// </summary>
        private void ShowSubItems()
        {
            SubItemDisplayNames.Clear();
            SubItemDisplayNames.AddRange(row.Skip(1).ToArray());
            SubItemDisplayNames.Add(recording == null ? string.Empty : (recording.Value ? "on" : "off"));
        }

        private void OnDownloadTipRecordClick()
        {
            log.Trace();
            using (var dialog = new TipDowloadDialog(ServerData, SessionId))
            {
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Turns the user log on or off; the recording state is fetched again once it is done.
        /// </summary>
        internal void SetUserLog(bool enable)
        {
            log.Trace();
            model.LogUserlogConfigPutRequest(SessionId, enable);
        }

        private void OnLogUserlogConfigPutReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            if (e.ExceptionOccured)
            {
                string caption = "Failed to change the user log of " + SessionId + ": " + (e.ExceptionBody ?? e.HttpException.Message);
                log.Error(caption);
                MessageBox.Show(caption, "User log", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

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

            var session = e.ResponseData.sessions.FirstOrDefault(s => s.id == SessionId);
            if (session != null)
            {
                Recording = session.recording;
            }
        }
    }
}
