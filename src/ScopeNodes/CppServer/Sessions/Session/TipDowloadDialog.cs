/*
 * Downloads a session's tip record into a zip file chosen by the user. When the form is shown it
 * offers a save path under the user's Downloads folder, then asks the REST model for the record
 * and waits for its answer event. The answer's HTTP response is shared through a field with a
 * BackgroundWorker, which copies it to the file and reports bytes read to the progress bar. Cancel
 * unsubscribes from the answer and stops the worker; a failed request closes with Abort, and a
 * finished copy opens Explorer and closes with OK.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using log4net;
using Welravo.JalreTec.ManagementConsole.Properties;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session
{
    internal class TipDowloadDialog : Form
    {
        private IContainer components;
        private ProgressBar progressDownload;
        private Button buttonCancel;
        private PictureBox pictureLoadingAnimate;
        private Label labelStatus;

        /// <summary>
        /// Kept with the model built from it for the lifetime of the dialog.
        /// </summary>
        private ServerData serverData;
        private RestApiModel model;
        private string sessionId;
        private string savePath;
        /// <summary>
        /// Stays null until an answer with a response arrives, which is why cancelling checks it.
        /// </summary>
        private BackgroundWorker bgw;
        /// <summary>
        /// Set by the answer handler on the form's side, then read and closed by the worker's
        /// thread.
        /// </summary>
        private HttpWebResponse response;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TipDowloadDialog));
            this.progressDownload = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.pictureLoadingAnimate = new System.Windows.Forms.PictureBox();
            this.labelStatus = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureLoadingAnimate)).BeginInit();
            this.SuspendLayout();
            // 
            // progressDownload
            // 
            this.progressDownload.Location = new System.Drawing.Point(12, 15);
            this.progressDownload.Name = "progressDownload";
            this.progressDownload.Size = new System.Drawing.Size(370, 23);
            this.progressDownload.TabIndex = 0;
            this.progressDownload.Visible = false;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(307, 44);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // pictureLoadingAnimate
            // 
            this.pictureLoadingAnimate.Image = global::Welravo.JalreTec.ManagementConsole.Properties.Resources.loader_small;
            this.pictureLoadingAnimate.Location = new System.Drawing.Point(12, 12);
            this.pictureLoadingAnimate.MaximumSize = new System.Drawing.Size(28, 28);
            this.pictureLoadingAnimate.MinimumSize = new System.Drawing.Size(28, 28);
            this.pictureLoadingAnimate.Name = "pictureLoadingAnimate";
            this.pictureLoadingAnimate.Size = new System.Drawing.Size(28, 28);
            this.pictureLoadingAnimate.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureLoadingAnimate.TabIndex = 11;
            this.pictureLoadingAnimate.TabStop = false;
            this.pictureLoadingAnimate.Visible = false;
            // 
            // labelStatus
            //
            this.labelStatus.AutoSize = true;
            this.labelStatus.Location = new System.Drawing.Point(45, 20);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(47, 13);
            this.labelStatus.TabIndex = 12;
            this.labelStatus.Text = "<status>";
            this.labelStatus.Visible = false;
            // 
            // TipDowloadDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(394, 72);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.pictureLoadingAnimate);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.progressDownload);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TipDowloadDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Tip Record Downloading";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.TipDowloadDialog_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureLoadingAnimate)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Subscribes before any request is made, so the answer cannot be missed.
        /// </summary>
        public TipDowloadDialog(ServerData serverData, string sessionId)
        {
            log.Trace();

            InitializeComponent();

            this.serverData = serverData;
            this.model = new RestApiModel(serverData);

            this.sessionId = sessionId;
            // Replaces the designer title with the session id.
            this.Text = sessionId;

            // subscribe to event
            model.LogTipGetReceived += OnLogTipGetReceived;

            // compose and make default save path
            MakeDefaultSavePath();
        }

        /// <summary>
        /// Leaves savePath as the full default path. For example, a time text containing '/' or ':'
        /// has each such character turned into '_', and so does any such character in the session
        /// id, since the prefix is part of the cleaned name.
        /// </summary>
        private void MakeDefaultSavePath()
        {
            log.Trace();

            const string zipExt = ".zip";

            // compose default initial file name
            savePath = "TipRecord_" + sessionId;
            // savePath briefly holds only the prefix, which is reused here.
            string fileName = savePath + "_" + DateTime.Now.ToString();

            // replace characters not allowed in file names and paths
            string invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            // One character class holds every invalid character, so each occurrence is replaced
            // separately; characters found in both sets repeat harmlessly.
            Regex invalidRegex = new Regex(string.Format("[{0}]", Regex.Escape(invalidChars)));
            fileName = invalidRegex.Replace(fileName, "_");

            // set exptected save directory to Download directory
            string dir = Environment.GetEnvironmentVariable("USERPROFILE") + "\\Downloads";
            savePath = Path.Combine(dir, fileName + zipExt);
        }

        /// <summary>
        /// Returns true only when a file name was chosen; on false the dialog has already been
        /// closed.
        /// </summary>
        private bool ShowSaveDialog()
        {
            log.Trace();

            SaveFileDialog sfd = new SaveFileDialog();

            // Splitting the default path can throw ArgumentException; the fallback puts the whole
            // path in the name box and starts in the current directory.
            try {
                sfd.Filter = "Zip Archives (*.zip)|*.zip";
                sfd.Title = sessionId + ": Save As";
                sfd.FileName = Path.GetFileName(savePath);
                sfd.InitialDirectory = Path.GetDirectoryName(savePath);
            }
            catch (ArgumentException ex) {
                log.ErrorFormat("ArgumentException: {0}", ex.Message);
                sfd.FileName = savePath;
                sfd.InitialDirectory = ".";
            }

            // Goes through the Cancel handler so the unsubscribe and Cancel result are the same as
            // for the button.
            if (sfd.ShowDialog() == DialogResult.Cancel) {
                // treat cancel as cancel download
                buttonCancel_Click(this, EventArgs.Empty);
                return false;
            }
            else {
                // Closes without setting a result.
                if (string.IsNullOrEmpty(sfd.FileName)) {
                    // treat empty file name as nothing downloaded
                    Close();
                    return false;
               }

                // user had selected the save file path
                savePath = sfd.FileName;
            }

            return true;
        }

        /// <summary>
        /// Runs once the form is visible, so the save dialog opens over it; nothing is requested
        /// unless a path is confirmed.
        /// </summary>
        private void TipDowloadDialog_Shown(object sender, EventArgs e)
        {
            log.Trace();

            if (ShowSaveDialog()) {
                StartDownload();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            log.Trace();

            // An answer still to come is dropped; a running download stops at its next read
            // (bgw_DoWork checks CancellationPending).
            model.LogTipGetReceived -= OnLogTipGetReceived;
            // IsBusy is false once the worker has finished, so only a running copy is asked to
            // stop.
            if (bgw != null && bgw.IsBusy) {
                bgw.CancelAsync();
            }

            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void StartDownload()
        {
            log.Trace();

            // wait for response from server
            labelStatus.Visible = true;
            labelStatus.Text = "Waiting for response ...";
            pictureLoadingAnimate.Visible = true;
            // Lets the label and animation paint before the request call.
            Application.DoEvents();

            // initiate web request for Tip datasets
            model.LogTipGetRequest(sessionId);
        }

        private void OnLogTipGetReceived(object sender, LogTipGetEventArgs e)
        {
            log.Trace();

            // The server's body text is preferred; the exception's own message is the fallback
            // when the body is empty.
            if (e.ExceptionOccured) {
                string message = e.ExceptionBody;

                if (string.IsNullOrEmpty(message)) {
                    message = e.HttpException.Message;
                }

                //  error has occurred
                log.ErrorFormat("LogTipGet HttpException: {0}", message);
                MessageBox.Show("Failed to download: " + message, "Download error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                this.DialogResult = DialogResult.Abort;
                this.Close();
                return;
            }

            // keep response in locals
            response = e.Response;
            // The waiting status stays and the dialog stays open until it is cancelled.
            if (response == null) {
                log.Error("LogTipGet Response is null");
                return;
            }

            // show downloading progress
            labelStatus.Visible = pictureLoadingAnimate.Visible = false;
            progressDownload.Visible = true;
            // The bar counts bytes: each progress report adds the bytes read until the total
            // reaches ContentLength; with no length (-1) the bar stays empty.
            progressDownload.Maximum = (int)Math.Max(0, response.ContentLength);

            RunDownloadWorker();
        }

        /// <summary>
        /// Both flags are set before starting, because ReportProgress and CancelAsync throw
        /// InvalidOperationException on a worker that does not allow them.
        /// </summary>
        private void RunDownloadWorker()
        {
            log.Trace();

            bgw = new BackgroundWorker();

            bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
            bgw.ProgressChanged += new ProgressChangedEventHandler(bgw_ProgressChanged);
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
            bgw.WorkerReportsProgress = true;
            bgw.WorkerSupportsCancellation = true;

            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a thread-pool thread and reads the response stored by the answer handler.
        /// </summary>
        private void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            log.Trace();

            log.Debug("Starting downloading ...");

            var worker = (BackgroundWorker)sender;

            // make response a stream
            var stream = response.GetResponseStream();

            // download the HTTP response content stream into a local file stream
            const int BufferSize = 8192;
            // The same size is used as the file stream's buffer.
            var buffer = new byte[BufferSize];

            try {
                // File.Create overwrites an existing file, and the read loop is inside the try, so
                // failures in either reading the response or writing the file are caught here.
                int bytesRead;

                // create a file stream to write response
                using (var file = File.Create(savePath, BufferSize)) {

                    // zero indicates no more data in the received stream
                    while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0) {
                        // Checked only after a read returns, so a blocked read delays
                        // cancellation; the chunk just read is not written, and the partial file
                        // stays on disk.
                        if (worker.CancellationPending) {
                            // user request to cancel downloading
                            response.Close();

                            // report as canceled
                            e.Cancel = true;
                            break;
                        }

                        // report downloading progress
                        worker.ReportProgress(1, bytesRead);

                        // write response to file
                        file.Write(buffer, 0, bytesRead);
                    }
                }
            }
            catch (Exception ex) {
                log.ErrorFormat("Exception while writing file \"{0}\": {1}", savePath, ex.Message);
                MessageBox.Show("Could not to write file " + savePath + ": " + ex.Message, "Writing file error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // not finished: no explorer and no OK
                e.Cancel = true;
            }
            finally {
                // the request base leaves a taken response open: free its connection
                response.Close();
            }

            // Logged on every path, including cancel and error.
            log.Debug("Download is completed");
        }

        /// <summary>
        /// Runs on the thread that started the worker and adds each chunk to the bar. When the sum
        /// would exceed Maximum, the setter throws ArgumentOutOfRangeException and the value stays
        /// unchanged. For example, with no length Maximum is 0, so adding 8192 throws and the bar
        /// stays empty.
        /// </summary>
        private void bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try {
                progressDownload.Value += (int)e.UserState;
            }
            catch (ArgumentException) {
                // trap the values out of bound
                // ignore
            }
        }

        /// <summary>
        /// Cancelled is true both for a user cancel and for a caught read or write error, so
        /// Explorer opens only after a full copy.
        /// </summary>
        private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            log.Trace();

            if (!e.Cancelled) {
                // bring up the file explorer with the Tip dataset zip file being selected
                Process.Start("explorer.exe", "/select, " + savePath);

                // report state as OK to downloading
                this.DialogResult = DialogResult.OK;
            }

            this.Close();
        }
    }
}
