/*
 * Manages the engine's TIP recordings through the REST model. Refresh asks for the list, and a
 * good answer is passed on to the view by RecordingsReceived; the view writes the selected file
 * name back into SelectedRecording, which the Download and Delete actions read. Download asks for
 * a save path, keeps it in downloadPath and writes the response stream there when the answer
 * arrives. Delete asks for confirmation and, once the server answers without error, fetches the
 * list again. The sending and receiving events of all three requests go to the base class's
 * handlers.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.TipRecordings
{
    /// <summary>
    /// Lists the engine's TIP recordings; actions download or delete the one selected in the view.
    /// </summary>
    internal sealed class TipRecordingsScopeNode : ScopeNodeBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly RestApiModel model;
        /// <summary>
        /// Target file of the pending download. Download sets it before sending the request, and
        /// the download handler reads it because the answer carries no path.
        /// </summary>
        private string downloadPath;

        public TipRecordingsScopeNode(ServerData serverData) : base(serverData, true)
        {
            log.Trace();

            model = new RestApiModel(serverData);

            DisplayName = "TIP recordings";
            ImageId = (int)ImageType.FOLDER;
            EnabledStandardVerbs = StandardVerbs.Refresh;

            model.LogTipRecordingsListGetSending += OnRequestSending;
            model.LogTipRecordingsDownloadGetSending += OnRequestSending;
            model.LogTipRecordingsDeletePutSending += OnRequestSending;

            model.LogTipRecordingsListGetReceiving += OnRequestReceiving;
            model.LogTipRecordingsDownloadGetReceiving += OnRequestReceiving;
            model.LogTipRecordingsDeletePutReceiving += OnRequestReceiving;

            // Each Received event carries the answer to its own request; the list answer is
            // checked here before the view sees it.
            model.LogTipRecordingsListGetReceived += OnLogTipRecordingsListGetReceived;
            model.LogTipRecordingsDownloadGetReceived += OnLogTipRecordingsDownloadGetReceived;
            model.LogTipRecordingsDeletePutReceived += OnLogTipRecordingsDeletePutReceived;

            // A FormView hosting a WinForms ListView; TipRecordingsView fills it and keeps
            // SelectedRecording in step with its selection.
            ViewDescriptions.Add(new FormViewDescription
            {
                DisplayName = DisplayName,
                ViewType = typeof(TipRecordingsView),
                ControlType = typeof(ListView)
            });
            ViewDescriptions.DefaultIndex = 0;

            // Both actions work on SelectedRecording, which is null while no row is selected in
            // the view.
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Download", "Download the selected recording", (int)ImageType.DOWNLOAD_ICON, new System.Action(OnDownloadClick)));
            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Delete", "Delete the selected recording", (int)ImageType.DELETE_ICON, new System.Action(OnDeleteClick)));
        }

        /// <summary>
        /// The file name of the recording selected in the view, or null.
        /// </summary>
        public string SelectedRecording { get; set; }

        public event EventHandler<LogTipRecordingsListGetEventArgs> RecordingsReceived;

        /// <summary>
        /// A leaf: its view asks for the list when shown. (Asking here too would send the request
        /// twice, and the model reads an answer from its latest request.)
        /// </summary>
        protected override void OnExpand(AsyncStatus status)
        {
            log.Trace();
        }

        public override void Refresh()
        {
            log.Trace();
            model.LogTipRecordingsListGetRequest();
        }

        private void OnLogTipRecordingsListGetReceived(object sender, LogTipRecordingsListGetEventArgs e)
        {
            log.Trace();

            // On an error or an empty answer RecordingsReceived is not raised, so the view keeps
            // the list it already shows.
            if (e.ExceptionOccured || e.ResponseData == null)
            {
                log.ErrorFormat("LogTipRecordingsListGet failed: {0}", e.ExceptionOccured ? e.HttpException.Message : "no data");
                return;
            }

            // The handler is copied to a local before the null check, so an unsubscribe in between
            // cannot leave a null delegate to call.
            var handler = RecordingsReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnDownloadClick()
        {
            log.Trace();

            if (SelectedRecording == null)
            {
                MessageBox.Show("Select a recording first.", "Download", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = "Zip Archives (*.zip)|*.zip|All files (*.*)|*.*";
                // Path.GetFileName keeps only the last segment of the name, e.g. a recording named
                // "a/b.zip" proposes "b.zip".
                dialog.FileName = Path.GetFileName(SelectedRecording);
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Only after OK; cancelling the dialog sends no request.
                    Download(SelectedRecording, dialog.FileName);
                }
            }
        }

        /// <summary>
        /// Downloads the recording into the file at path.
        /// </summary>
        internal void Download(string recording, string path)
        {
            log.Trace();
            // Set before the request, because the handler writes to whatever path is here when the
            // answer arrives.
            downloadPath = path;
            model.LogTipRecordingsDownloadGetRequest(recording);
        }

        private void OnLogTipRecordingsDownloadGetReceived(object sender, LogTipRecordingsDownloadGetEventArgs e)
        {
            log.Trace();

            // ShowError adds exception text only when ExceptionOccured, so a missing Response
            // without an error shows the caption alone.
            if (e.ExceptionOccured || e.Response == null)
            {
                ShowError("Failed to download the recording", e);
                return;
            }

            try
            {
                // The usings dispose the response and close the file even when the copy throws;
                // File.Create overwrites an existing file of that name.
                using (var response = e.Response)
                using (var file = File.Create(downloadPath))
                {
                    response.GetResponseStream().CopyTo(file);
                }
            }
            catch (Exception ex)
            {
                // Any failure to open or write the file is logged and shown to the user rather
                // than rethrown.
                log.ErrorFormat("Writing {0}: {1}", downloadPath, ex.Message);
                MessageBox.Show("Could not write " + downloadPath + ": " + ex.Message, "Download", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void OnDeleteClick()
        {
            log.Trace();

            if (SelectedRecording == null)
            {
                MessageBox.Show("Select a recording first.", "Delete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Only a Yes answer deletes; No sends nothing.
            if (MessageBox.Show("Delete the recording " + SelectedRecording + "?", "Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Delete(SelectedRecording);
            }
        }

        /// <summary>
        /// Deletes the recording; the list is fetched again once it is done.
        /// </summary>
        internal void Delete(string recording)
        {
            log.Trace();
            model.LogTipRecordingsDeletePutRequest(recording);
        }

        private void OnLogTipRecordingsDeletePutReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            if (e.ExceptionOccured)
            {
                ShowError("Failed to delete the recording", e);
                return;
            }

            // The new list reaches the view through RecordingsReceived, and the view keeps the
            // selection only if that file is still listed.
            Refresh();
        }

        private static void ShowError(string caption, RestApiEventArgs e)
        {
            log.Trace();
            if (e.ExceptionOccured)
            {
                // Prefers ExceptionBody when it is not null; otherwise uses the HttpException
                // message.
                caption += ": " + (e.ExceptionBody ?? e.HttpException.Message);
            }
            log.Error(caption);
            MessageBox.Show(caption, "TIP recordings", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
