/*
 * Represents one saved server in the console tree and learns from its first answer whether the
 * server is an engine or a load balancer. Refresh sends a balancer status request.
 * OnBalancerStatusGetReceived turns an OK into the balancer setup and most errors into the engine
 * setup, whose status then arrives through RequestStatus and LogStatusGetReceived. Failed answers
 * go through ReportFailure, which logs them, passes the text to ErrorMessage or a message box,
 * asks for credentials on a 401 and warns about an untrusted certificate. Support data is fetched
 * as metadata and then as content, with the chosen path kept in a field between the two.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Troubleshoot;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Configuration;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Licensing;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Packages;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.TipRecordings;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.Root;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server
{
    /// <summary>
    /// One saved server: an engine, or a load balancer (ServerScopeNode.Balancer.cs).
    /// </summary>
    internal sealed partial class ServerScopeNode : ScopeNodeBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly RestApiModel model;

        /// <summary>
        /// Set by the first answer that decides the kind, so the children, views and actions are
        /// added only once and later answers only refresh.
        /// </summary>
        private bool isKindShown;
        /// <summary>
        /// Keeps AskCredentials from opening a second dialog if it is entered again while the first
        /// dialog is still shown.
        /// </summary>
        private bool isAskingCredentials;
        /// <summary>
        /// Set by SaveSupportData before the content request and read by OnSupportGetReceived to
        /// create the file.
        /// </summary>
        private string supportFilePath;

        public ServerScopeNode(ServerData serverData) : base(serverData)
        {
            log.Trace();
            DisplayName = serverData.Name;
            // Unknown until an answer carries the server kind; the icon follows the kind.
            ServerType = ServerType.Unknown;
            ImageId = ServerType.ImageId;
            // Refresh is the only standard verb, and it runs the balancer probe in Refresh below.
            EnabledStandardVerbs = StandardVerbs.Refresh;

            model = new RestApiModel(serverData);
            // The Sending and Receiving blocks subscribe the same eight request kinds to the
            // shared handlers; the Received block routes each answer to its own handler.
            model.BalancerStatusGetSending += OnRequestSending;
            model.LogStatusGetSending += OnRequestSending;
            model.EngineStopPutSending += OnRequestSending;
            model.EngineRestartPutSending += OnRequestSending;
            model.StatsResetPutSending += OnRequestSending;
            model.LogTroubleshootGetSending += OnRequestSending;
            model.SupportMetaGetSending += OnRequestSending;
            model.SupportGetSending += OnRequestSending;

            model.BalancerStatusGetReceiving += OnRequestReceiving;
            model.LogStatusGetReceiving += OnRequestReceiving;
            model.EngineStopPutReceiving += OnRequestReceiving;
            model.EngineRestartPutReceiving += OnRequestReceiving;
            model.StatsResetPutReceiving += OnRequestReceiving;
            model.LogTroubleshootGetReceiving += OnRequestReceiving;
            model.SupportMetaGetReceiving += OnRequestReceiving;
            model.SupportGetReceiving += OnRequestReceiving;

            model.BalancerStatusGetReceived += OnBalancerStatusGetReceived;
            model.LogStatusGetReceived += OnLogStatusGetReceived;
            model.EngineStopPutReceived += OnEngineStopPutReceived;
            // Restart and statistics reset share one handler, which asks for the status again
            // after a success.
            model.EngineRestartPutReceived += OnStatusChangingPutReceived;
            model.StatsResetPutReceived += OnStatusChangingPutReceived;
            model.LogTroubleshootGetReceived += OnLogTroubleshootGetReceived;
            model.SupportMetaGetReceived += OnSupportMetaGetReceived;
            model.SupportGetReceived += OnSupportGetReceived;

            // OnServerOffline shows the offline icon when ServerData raises Offline.
            serverData.Offline += OnServerOffline;
        }

        /// <summary>
        /// The server kind, from the Server header of its last answer.
        /// </summary>
        public ServerType ServerType { get; private set; }

        /// <summary>
        /// The engine status came; the status view shows it, or the text of ErrorMessage.
        /// </summary>
        public event EventHandler<LogStatusGetEventArgs> LogStatusGetReceived;
        public event EventHandler<ErrorMessageEventArgs> ErrorMessage;

        /// <summary>
        /// A server that answers the balancer status request is a load balancer; any other that
        /// answers is an engine.
        /// </summary>
        public override void Refresh()
        {
            log.Trace();
            // The answer lands in OnBalancerStatusGetReceived, which decides the kind or, once the
            // kind is decided, refreshes the matching view.
            model.BalancerStatusGetRequest();
        }

        public void RequestStatus()
        {
            log.Trace();
            // Called by ServerStatusView on open and by the handlers here; the answer goes to
            // OnLogStatusGetReceived.
            model.LogStatusGetRequest();
        }

        /// <summary>
        /// What the credentials dialog's OK does after a 401.
        /// </summary>
        internal void SetCredentials(string username, string password)
        {
            log.Trace();
            ServerData.Username = username;
            ServerData.Password = password;
            // The node reports its data as changed before it probes the server again with the new
            // credentials.
            MarkServerDataAsChanged(this, EventArgs.Empty);
            Refresh();
        }

        internal void AcceptCertificate()
        {
            log.Trace();
            ServerData.IsCertVerified = true;
            // ReportFailure skips the certificate warning once IsCertVerified is set, and Refresh
            // then probes the server again.
            Refresh();
        }

        internal void SaveSupportData(string path)
        {
            log.Trace();
            // Stored before the request, so a second call before the first answer replaces the
            // path.
            supportFilePath = path;
            model.SupportGetRequest();
        }

        /// <summary>
        /// Adds the children of an engine: of a server node, or of a load balancer's backend.
        /// </summary>
        internal static void AddEngineChildren(ScopeNodeCollection children, ServerData serverData)
        {
            // Static so that it can fill any collection; each of the six child nodes gets the same
            // ServerData.
            children.Add(new ConfigurationScopeNode(serverData));
            children.Add(new LicensingScopeNode(serverData));
            children.Add(new MonitorScopeNode(serverData));
            children.Add(new SessionsScopeNode(serverData));
            children.Add(new TipRecordingsScopeNode(serverData));
            children.Add(new PackagesScopeNode(serverData));
        }

        private void ShowAsEngine()
        {
            log.Trace();
            // Unlike ShowAsLoadBalancer, this clears nothing first; it runs only once, guarded by
            // isKindShown.
            AddEngineChildren(Children, ServerData);
            ViewDescriptions.Add(new FormViewDescription
            {
                DisplayName = "Status",
                ViewType = typeof(ServerStatusView),
                ControlType = typeof(PropertyViewControl)
            });
            ViewDescriptions.DefaultIndex = 0;
            // Each action sends its request directly, and the answer comes back through the
            // handlers wired in the constructor. Support Data starts with the metadata request.
            AddAction("Stop Engine", ImageType.STOP_ICON, model.EngineStopPutRequest);
            AddAction("Restart Engine", ImageType.RESTART_ICON, model.EngineRestartPutRequest);
            AddAction("Reset Statistics", ImageType.DELETE_ICON, model.StatsResetPutRequest);
            AddAction("Troubleshooting", ImageType.INFO, model.LogTroubleshootGetRequest);
            AddAction("Support Data", ImageType.SAVE_ICON, model.SupportMetaGetRequest);
        }

        private void AddAction(string name, ImageType image, System.Action handler)
        {
            // The name is used as both the action's text and its description.
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action(name, name, (int)image, handler));
        }

        private void ShowServerType(RestApiEventArgs e)
        {
            // Called on the probe answers that decide a kind, on engine status and on 401 answers,
            // so the icon follows the latest kind and replaces the offline icon.
            ServerType = e.ServerType;
            ImageId = ServerType.ImageId;
        }

        private void OnBalancerStatusGetReceived(object sender, BalancerStatusGetEventArgs e)
        {
            log.Trace();
            var status = StatusCode(e);
            // No HTTP status (no answer or no response), a 401 or a 503 leaves the kind undecided.
            // For example, a 401 asks for credentials, and accepting them refreshes again. Any
            // other error, such as 404, means the server is not a balancer.
            if (!e.IsOk && (status == null || status == HttpStatusCode.Unauthorized || status == HttpStatusCode.ServiceUnavailable))
            {
                ReportFailure(e, "Server status");
                return;
            }
            ShowServerType(e);
            // On the first answer that decides the kind, a 200 sets up a balancer and any other
            // status sets up an engine.
            if (!isKindShown)
            {
                isKindShown = true;
                if (e.IsOk)
                {
                    ShowAsLoadBalancer();
                }
                else
                {
                    ShowAsEngine();
                }
            }
            else if (e.IsOk)
            {
                // Later OK answers refresh the balancer's data instead of rebuilding the node.
                RefreshLoadBalancer();
            }
            if (!e.IsOk)
            {
                // An engine answer is followed by an engine status request every time, whether it
                // is the first answer or a later one.
                RequestStatus();
            }
        }

        private void OnLogStatusGetReceived(object sender, LogStatusGetEventArgs e)
        {
            log.Trace();
            if (ReportFailure(e, "Engine status"))
            {
                return;
            }
            ShowServerType(e);
            // Copied to a local so that an unsubscribe between the check and the call cannot leave
            // a null delegate.
            var handler = LogStatusGetReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnEngineStopPutReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();
            if (!ReportFailure(e, "Stop engine"))
            {
                // Sent through ShowErrorMessage, so an open status view shows it in its Error row.
                ShowErrorMessage("The engine has been stopped.");
                ServerData.OnOffline();
            }
        }

        /// <summary>
        /// After a restart or a statistics reset the status view shows the new status.
        /// </summary>
        private void OnStatusChangingPutReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();
            // The label is shared by both requests this handler serves.
            if (!ReportFailure(e, "Engine request"))
            {
                RequestStatus();
            }
        }

        private void OnLogTroubleshootGetReceived(object sender, LogTroubleshootGetEventArgs e)
        {
            log.Trace();
            if (ReportFailure(e, "Troubleshooting"))
            {
                return;
            }
            try
            {
                Notepad.Show(e.ResponseData, ServerData.Name + " - Troubleshooting");
            }
            catch (Exception exception)
            {
                // Notepad's process and window calls are Windows-only.
                log.Error("Notepad.Show: " + exception);
                // The failure goes to the status view or to a message box, like request failures
                // do.
                ShowErrorMessage("Notepad could not show the troubleshooting text: " + exception.Message);
            }
        }

        private void OnSupportMetaGetReceived(object sender, SupportMetaGetEventArgs e)
        {
            log.Trace();
            if (ReportFailure(e, "Support data"))
            {
                return;
            }
            // The server's suggested file name is the default; on Cancel no content is requested.
            using (var dialog = new SaveFileDialog { FileName = e.ResponseData.filename, Filter = "All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    SaveSupportData(dialog.FileName);
                }
            }
        }

        private void OnSupportGetReceived(object sender, SupportGetEventArgs e)
        {
            log.Trace();
            if (ReportFailure(e, "Support data"))
            {
                return;
            }
            // Writes the response body to the path chosen in OnSupportMetaGetReceived, and
            // File.Create overwrites any existing file there.
            using (var stream = e.Response.GetResponseStream())
            using (var file = File.Create(supportFilePath))
            {
                stream.CopyTo(file);
            }
        }

        private static HttpStatusCode? StatusCode(RestApiEventArgs e)
        {
            // Null when there is no HttpException or the exception carries no HTTP response, as
            // with a connection failure or a timeout.
            var response = e.HttpException == null ? null : e.HttpException.Response as HttpWebResponse;
            return response == null ? (HttpStatusCode?)null : response.StatusCode;
        }

        /// <summary>
        /// Shows why a request failed, asks for the credentials on 401 and warns once about an
        /// untrusted certificate; false when it did not fail.
        /// </summary>
        private bool ReportFailure(RestApiEventArgs e, string what)
        {
            log.Trace();
            // IsOk true means no failure; callers use the return value to skip their success path.
            if (e.IsOk)
            {
                return false;
            }
            var exception = e.HttpException;
            // For example, what "Engine status" with no exception gives "Engine status failed: no
            // answer " followed by ExceptionBody.
            string text = what + " failed: " + (exception == null ? "no answer" : exception.Message) + " " + e.ExceptionBody;
            log.Error(text);
            ShowErrorMessage(text);
            // A 401 still records the server kind from the answer and then asks for credentials;
            // the certificate branch is not tried.
            if (StatusCode(e) == HttpStatusCode.Unauthorized)
            {
                ShowServerType(e);
                AskCredentials();
            }
            else if (ServerData.Certificate != null && !ServerData.IsCertWarned && !ServerData.IsCertVerified && exception != null
                && (exception.Status == WebExceptionStatus.TrustFailure || exception.Status == WebExceptionStatus.SecureChannelFailure))
            {
                // Marked before the dialog opens, so the warning appears once per ServerData even
                // when it is cancelled. It needs a certificate, no earlier warning or acceptance,
                // and a trust or secure channel failure.
                ServerData.IsCertWarned = true;
                using (var dialog = new CertificateWarningDialog(ServerData))
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        AcceptCertificate();
                    }
                }
            }
            // True for every failure, including after an accepted certificate, whose Refresh has
            // already been sent.
            return true;
        }

        private void ShowErrorMessage(string text)
        {
            var handler = ErrorMessage;
            if (handler != null)
            {
                handler(this, new ErrorMessageEventArgs { ErrorMessage = text });
            }
            else
            {
                // No status view shows it yet: the node's kind is not known or it is a balancer.
                MessageBox.Show(text, DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void AskCredentials()
        {
            log.Trace();
            if (isAskingCredentials)
            {
                return;
            }
            isAskingCredentials = true;
            // AddServerDialog is given ServerData, and only the user name and password of its
            // result are used.
            using (var dialog = new AddServerDialog(ServerData))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    var credentials = dialog.ToServerData();
                    SetCredentials(credentials.Username, credentials.Password);
                }
            }
            // Cleared after the dialog closes, whether it closed with OK or Cancel.
            isAskingCredentials = false;
        }

        private void OnServerOffline(object sender, EventArgs e)
        {
            log.Trace();
            // Stays until the next ShowServerType call sets the kind's icon again.
            ImageId = (int)ImageType.SERVER_OFFLINE;
        }
    }
}
