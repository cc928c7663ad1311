/*
 * Keeps the server's package list as child PackageScopeNodes and uploads package files. Refresh
 * sends PackagesGet, and the answer is merged into Children by package id. An upload runs in three
 * steps through shared fields: Upload reads the file and sends a HEAD for its server path.
 * OnFilesHeadReceived then decides whether to put the file, asking through AskOverwrite when it
 * already exists, and OnFilesPutReceived refreshes the list once the put succeeds. ShowError is
 * shared with the package nodes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Files;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Packages;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Packages.Package;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Packages
{
    /// <summary>
    /// Lists the server's packages as child nodes, one per package id, and uploads package files.
    /// </summary>
    internal sealed class PackagesScopeNode : ScopeNodeBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private RestApiModel model;
        /// <summary>
        /// uploadPath and uploadData hold the upload between the HEAD request and the PUT that
        /// follows its answer.
        /// </summary>
        private string uploadPath;
        private byte[] uploadData;

        public PackagesScopeNode(ServerData serverData) : base(serverData)
        {
            log.Trace();
            model = new RestApiModel(serverData);

            DisplayName = "Packages";
            ImageId = (int)ImageType.PACKAGE;
            EnabledStandardVerbs = StandardVerbs.Refresh;

            model.PackagesGetSending += OnRequestSending;
            model.FilesHeadSending += OnRequestSending;
            model.FilesPutSending += OnRequestSending;
            model.PackagesGetReceiving += OnRequestReceiving;
            model.FilesHeadReceiving += OnRequestReceiving;
            model.FilesPutReceiving += OnRequestReceiving;
            model.PackagesGetReceived += OnPackagesGetReceived;
            model.FilesHeadReceived += OnFilesHeadReceived;
            model.FilesPutReceived += OnFilesPutReceived;

            ViewDescriptions.Add(new MmcListViewDescription { DisplayName = DisplayName, ViewType = typeof(PackagesView) });
            ViewDescriptions.DefaultIndex = 0;

            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Upload", "Upload a package file", (int)ImageType.UPLOAD_ICON, new System.Action(OnUploadClick)));

            // The default asks with a Yes/No box; any function that returns false stops the upload
            // after the HEAD answer.
            AskOverwrite = path => MessageBox.Show(path + " exists on the server. Overwrite it?", "Upload",
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        /// <summary>
        /// Asks the user whether an upload may overwrite the server's file of that path.
        /// </summary>
        internal Func<string, bool> AskOverwrite { get; set; }

        public override void Refresh()
        {
            log.Trace();
            model.PackagesGetRequest();
        }

        /// <summary>
        /// Merges the list into Children by package id: updates, adds, and removes the packages
        /// no longer listed.
        /// </summary>
        private void OnPackagesGetReceived(object sender, PackagesGetEventArgs e)
        {
            log.Trace();

            // On a failed or empty answer, the children are left as they are rather than all being
            // removed.
            if (!e.IsOk || e.ResponseData == null || e.ResponseData.packages == null)
            {
                log.Error("PackagesGet failed or returned no packages");
                return;
            }

            // Every child is unmarked first, and only the ones matched below get their tag back.
            // For example, with children of ids 1 and 2 and a list of 2 and 3, node 2 is updated,
            // a node for 3 is added, and node 1 stays unmarked and is removed.
            foreach (PackageScopeNode node in Children)
            {
                node.UpdatedTag = false;
            }
            foreach (var package in e.ResponseData.packages)
            {
                // A duplicate id in the list matches the node added for its first entry, so only
                // one node remains, showing the last entry.
                var found = Children.Cast<PackageScopeNode>().FirstOrDefault(node => node.Package.id == package.id);
                if (found == null)
                {
                    found = new PackageScopeNode(ServerData);
                    Children.Add(found);
                }
                found.Update(package);
            }
            // Walking backwards keeps RemoveAt from shifting children that have not been checked
            // yet.
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                if (!((PackageScopeNode)Children[i]).UpdatedTag)
                {
                    Children.RemoveAt(i);
                }
            }
        }

        private void OnUploadClick()
        {
            log.Trace();
            var dialog = new OpenFileDialog { Filter = "Package files (*.pkg)|*.pkg|All files (*.*)|*.*" };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Upload(dialog.FileName);
            }
        }

        /// <summary>
        /// Uploads a local file into the server's packages folder, after asking the server whether
        /// the file is there already.
        /// </summary>
        internal void Upload(string localPath)
        {
            log.Trace();
            // The server path is always "packages/" plus the local file's name, so C:\pkg\a.pkg
            // goes to "packages/a.pkg".
            uploadPath = "packages/" + Path.GetFileName(localPath);
            // The whole file is read into memory now, because the PUT is sent only after the HEAD
            // answer arrives.
            uploadData = File.ReadAllBytes(localPath);
            model.FilesHeadRequest(uploadPath);
        }

        private void OnFilesHeadReceived(object sender, FilesHeadEventArgs e)
        {
            log.Trace();

            // A missing file (404) is uploaded without asking.
            var error = e.ExceptionOccured ? e.HttpException.Response as HttpWebResponse : null;
            // An OK answer means the file exists. Its response is closed before the user is asked,
            // and declining ends the upload.
            if (e.IsOk)
            {
                e.Response.Close();
                if (!AskOverwrite(uploadPath))
                {
                    return;
                }
            }
            else if (error == null || error.StatusCode != HttpStatusCode.NotFound)
            {
                // Any error other than 404, including one with no HTTP response, ends the upload
                // with an error box.
                ShowError("Failed to upload " + uploadPath, e);
                return;
            }
            // Reached for a missing file, or for an existing one the user agreed to overwrite.
            model.FilesPutRequest(uploadPath, uploadData, "application/octet-stream");
        }

        private void OnFilesPutReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            if (!e.IsOk)
            {
                ShowError("Failed to upload " + uploadPath, e);
                return;
            }
            // A successful put refreshes the list so the new package appears as a child.
            Refresh();
        }

        internal static void ShowError(string caption, RestApiEventArgs e)
        {
            log.Trace();
            if (e.ExceptionOccured)
            {
                // When there was no exception, only the caption is logged and shown.
                caption += ": " + e.HttpException.Message;
            }
            log.Error(caption);
            MessageBox.Show(caption, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
