/*
 * Shows one session's details for a SessionScopeNode. It subscribes to the node's InfoReceived on
 * initialize, unsubscribes on shutdown, and asks the node to refresh each time it is shown. Each
 * successful answer clears the list and adds a fixed set of rows, then a Packages section with one
 * row per package.
 */
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Sessions;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session
{
    /// <summary>
    /// Shows a session's info, its packages last, in a PropertyViewControl.
    /// </summary>
    internal sealed class SessionInfoView : FormView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private SessionScopeNode parentScopeNode;
        private PropertyViewControl viewControl;

        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();
            base.OnInitialize(status);

            viewControl = Control as PropertyViewControl;
            // Rows stay in the order they are added, so the packages come after the session's fields.
            viewControl.Sorting = SortOrder.None;

            parentScopeNode = ScopeNode as SessionScopeNode;
            // Undone in OnShutdown, which uses the same parentScopeNode.
            parentScopeNode.InfoReceived += OnInfoReceived;
        }

        protected override void OnShutdown(SyncStatus status)
        {
            log.Trace();
            parentScopeNode.InfoReceived -= OnInfoReceived;
            base.OnShutdown(status);
        }

        protected override void OnShow()
        {
            log.Trace();
            // Runs on every show, so the view reloads the session each time it is opened.
            parentScopeNode.Refresh();
        }

        private void OnInfoReceived(object sender, SessionsInfoGetEventArgs e)
        {
            log.Trace();

            // Failures and empty answers are only logged, and the rows of the last good answer
            // stay.
            if (e.ExceptionOccured || e.ResponseData == null)
            {
                log.ErrorFormat("SessionsInfoGet failed: {0}", e.ExceptionOccured ? e.HttpException.Message : "no data");
                return;
            }

            var info = e.ResponseData;
            viewControl.Clear();
            // Rows follow this fixed order, not the order of the answer's fields.
            Add("ID", info.id);
            Add("Session number", info.session_number);
            Add("User name", info.user_name);
            Add("Label", info.label);
            Add("Status", info.status);
            Add("Client IP", info.client_ip);
            Add("Client socket ID", info.client_socket_id);
            Add("Client connection type", info.client_connection_type);
            Add("Device name", info.device_name);
            Add("Host socket ID", info.host_socket_id);
            Add("Current package", info.current_package);
            Add("Current panel", info.current_panel);
            Add("Current screen", info.current_screen);
            Add("Screen count", info.screen_count);
            Add("Panel count", info.panel_count);
            Add("Script count", info.script_count);
            Add("Start time", info.start_time);
            Add("Last activity", info.last_activity);

            // Without packages, the section header is left out.
            if (info.packages != null)
            {
                viewControl.Add("Packages", string.Empty, true);
                foreach (var package in info.packages)
                {
                    // Each row is named by the package id and shows the package's file name.
                    Add(package.id.ToString(CultureInfo.InvariantCulture), package.filename);
                }
            }
        }

        private void Add(string name, object value)
        {
            // A null value gives an empty cell, and formatting uses the invariant culture rather
            // than the user's.
            viewControl.Add(name, string.Format(CultureInfo.InvariantCulture, "{0}", value), false);
        }
    }
}
