/*
 * Shows one of the server's text files in a single form view, a TextFileViewBase<T> hosting a
 * TextViewControl, with Save and Revert actions in the actions pane. Each action's Tag is a
 * System.Action, which ScopeNodeBase.OnAction runs. Expanding or refreshing the node goes through
 * ScopeNodeBase to Refresh, and Refresh calls the subclass's LoadRequestInvoke. The two protected
 * handlers pass a request's answers on as LoadRequestReceived and SaveRequestReceived. The Save
 * and Revert clicks only raise SaveClicked and RevertClicked, and this class never calls
 * SaveRequestInvoke itself.
 */
using System;
using System.Reflection;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Configuration;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes
{
    /// <summary>
    /// A node that shows one text file of the server in a TextFileViewBase, with Save and Revert
    /// actions; T is the event data of the load request.
    /// </summary>
    internal abstract class TextFileScopeNodeBase<T> : ScopeNodeBase where T : RestApiEventArgs, ITextResponse
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event EventHandler<T> LoadRequestReceived;
        public event EventHandler<RestApiEventArgs> SaveRequestReceived;
        public event EventHandler SaveClicked;
        public event EventHandler RevertClicked;

        /// <summary>
        /// Passing true hides the expand icon, since this node adds no child nodes.
        /// </summary>
        protected TextFileScopeNodeBase(ServerData serverData, string displayName) : base(serverData, true)
        {
            log.Trace();
            DisplayName = displayName;

            ViewDescriptions.Add(new FormViewDescription
            {
                DisplayName = displayName,
                ViewType = typeof(TextFileViewBase<T>),
                ControlType = typeof(TextViewControl)
            });
            // Index 0 is the only view added above, so it is the one shown when the node is
            // selected.
            ViewDescriptions.DefaultIndex = 0;

            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Save", "Save the changes to the server", (int)ImageType.SAVE_ICON, new System.Action(OnSaveClick)));
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Revert", "Discard the changes and load the file again", (int)ImageType.RESTART_ICON, new System.Action(OnRevertClick)));
        }

        /// <summary>
        /// Runs on every expand and every refresh of the node, through Refresh.
        /// </summary>
        public abstract void LoadRequestInvoke();

        /// <summary>
        /// The value is the full text to store on the server.
        /// </summary>
        public abstract void SaveRequestInvoke(string value);

        public override void Refresh()
        {
            log.Trace();
            LoadRequestInvoke();
        }

        /// <summary>
        /// This has the EventHandler&lt;T&gt; shape, so it can subscribe directly to a request's
        /// answer event. Raise skips the call when no one is listening.
        /// </summary>
        protected void OnLoadRequestReceived(object sender, T e)
        {
            log.Trace();
            Raise(LoadRequestReceived, e);
        }

        protected void OnSaveRequestReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();
            Raise(SaveRequestReceived, e);
        }

        private void OnSaveClick()
        {
            log.Trace();
            // Copying the delegate to a local first means a listener that unsubscribes between the
            // null check and the call cannot cause a NullReferenceException.
            var handler = SaveClicked;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnRevertClick()
        {
            log.Trace();
            var handler = RevertClicked;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
