 /*
  * Backs an MMC form view that shows and edits a text file held by its parent scope node, a
  * TextFileScopeNodeBase<T>. On initialize the view subscribes to the node's load and save results
  * and its Save and Revert actions, then calls Refresh on the node; on shutdown it unsubscribes
  * from the same four events. Load results replace the control's text, Save hands the current text
  * to the node, and Revert asks the node to load again after confirmation. The control's Modified
  * flag is the state these handlers share.
  */
 using System;
using System.Windows.Forms;
using log4net;
using Path = System.IO.Path;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Configuration
{
    /// <summary>
    /// T must be both a REST API event argument and an ITextResponse, so load results carry error
    /// state as well as the ResponseData text.
    /// </summary>
    internal class TextFileViewBase<T> : Microsoft.ManagementConsole.FormView where T : RestApiEventArgs, ITextResponse
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set in OnInitialize by as-casts; either one stays null when the scope node or control is
        /// of another type, which is why each handler checks them first.
        /// </summary>
        protected TextFileScopeNodeBase<T> ParentScopeNode;
        protected TextViewControl ViewControl;

        protected override void OnInitialize(Microsoft.ManagementConsole.AsyncStatus status)
        {
            log.Trace();

            base.OnInitialize(status);
            ParentScopeNode = ScopeNode as TextFileScopeNodeBase<T>;
            ViewControl = Control as TextViewControl;

            if (ParentScopeNode != null)
            {
                ParentScopeNode.LoadRequestReceived += OnLoadRequestReceived;
                ParentScopeNode.SaveRequestReceived += OnSaveRequestReceived;
                ParentScopeNode.SaveClicked += OnSaveClick;
                ParentScopeNode.RevertClicked += OnRevertClick;
                // The handlers are attached before Refresh, so a load result that Refresh triggers
                // finds them already in place.
                ParentScopeNode.Refresh();
            }
        }

        protected override void OnShutdown(Microsoft.ManagementConsole.SyncStatus status)
        {
            log.Trace();

            // Detaching the same four handlers keeps the node from calling into this view after it
            // has shut down.
            if (ParentScopeNode != null)
            {
                ParentScopeNode.LoadRequestReceived -= OnLoadRequestReceived;
                ParentScopeNode.SaveRequestReceived -= OnSaveRequestReceived;
                ParentScopeNode.SaveClicked -= OnSaveClick;
                ParentScopeNode.RevertClicked -= OnRevertClick;
            }
            base.OnShutdown(status);
        }

        /// <summary>
        /// On failure the user gets a message box and the current text is kept; a null or empty
        /// response is only logged and also leaves the text unchanged.
        /// </summary>
        private void OnLoadRequestReceived(object sender, T e)
        {
            log.Trace();

            if (ViewControl != null)
            {
                if (e.ExceptionOccured)
                {
                    MessageBox.Show("Failed to fetch data: " + e.HttpException.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    var value = e.ResponseData;
                    if (string.IsNullOrEmpty(value))
                    {
                        log.Error("LoadRequest ResponseData is either null or empty");
                    }
                    else
                    {
                        ViewControl.Clear();
                        ViewControl.TextContent = value;
                        // Clearing Modified after the text is assigned keeps freshly loaded
                        // content from counting as an unsaved edit.
                        ViewControl.Modified = false;
                    }
                }
            }
        }

        private void OnSaveRequestReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            if (ViewControl != null)
            {
                // Save failures are reported here and mark the text modified again; success shows
                // nothing because the text was already marked unmodified on click.
                if (!e.IsOk)
                {
                    ViewControl.Modified = true;
                    string message = "Failed to save changes";
                    // The exception text is appended only when one occurred; a non-OK result
                    // without an exception shows just the bare message.
                    if (e.ExceptionOccured)
                        message += ": " + e.HttpException.Message;
                    MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void OnSaveClick(object sender, EventArgs e)
        {
            log.Trace();

            if (ViewControl != null && ParentScopeNode != null)
            {
                ParentScopeNode.SaveRequestInvoke(ViewControl.TextContent);
                // Modified is cleared as soon as the save is requested, before the server answers;
                // a failed save sets it again.
                ViewControl.Modified = false;
            }
        }

        private void OnRevertClick(object sender, EventArgs e)
        {
            log.Trace();

            if (ViewControl != null && ParentScopeNode != null)
            {
                // With no pending edits there is nothing to lose, so neither a prompt nor a reload
                // happens.
                if (!ViewControl.Modified)
                    return;

                if (MessageBox.Show("All unsaved changes will be lost. Continue?", "Unsaved changes",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    return;

                // Whenever the requested load result arrives, OnLoadRequestReceived replaces the
                // text and clears Modified again.
                ParentScopeNode.LoadRequestInvoke();
                ViewControl.Modified = false;
            }
        }
    }
}
