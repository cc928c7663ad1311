/*
 * Keeps a WebBrowser showing one session's screen. Showing the view asks the session node to
 * refresh. Each screen answer the node then passes on through ScreenReceived is turned into HTML
 * by MoaxToHtml and written into the browser. The handler is attached on initialize and removed on
 * shutdown.
 */
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Sessions;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session.MoaxViewer;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session
{
    /// <summary>
    /// Shows a session's screen: its screen XML made into HTML in a WebBrowser.
    /// </summary>
    internal sealed class SessionScreenView : FormView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private SessionScopeNode parentScopeNode;
        private WebBrowser webBrowser;

        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();
            base.OnInitialize(status);

            webBrowser = Control as WebBrowser;
            parentScopeNode = ScopeNode as SessionScopeNode;
            // The node raises this for every answer to its screen request, whoever called Refresh,
            // so showing the Info view also updates this browser.
            parentScopeNode.ScreenReceived += OnScreenReceived;
        }

        protected override void OnShutdown(SyncStatus status)
        {
            log.Trace();
            parentScopeNode.ScreenReceived -= OnScreenReceived;
            base.OnShutdown(status);
        }

        protected override void OnShow()
        {
            log.Trace();
            // Refresh asks for both the info and the screen; only the screen answer reaches this
            // view, through OnScreenReceived.
            parentScopeNode.Refresh();
        }

        private void OnScreenReceived(object sender, SessionsXmlGetEventArgs e)
        {
            log.Trace();

            // A failed request or an empty body returns early, so the browser keeps showing the
            // previous screen.
            if (e.ExceptionOccured || string.IsNullOrEmpty(e.ResponseData))
            {
                log.ErrorFormat("SessionsXmlGet failed: {0}", e.ExceptionOccured ? e.HttpException.Message : "no data");
                return;
            }

            MoaxToHtml.MoaxStringToWebbrowser(e.ResponseData, webBrowser);
        }
    }
}
