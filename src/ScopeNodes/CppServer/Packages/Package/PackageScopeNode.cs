/*
 * Stands for one package in the server's list. PackagesScopeNode creates it and calls Update with
 * each package entry, which sets the name, the sub-items and the UpdatedTag used when the list is
 * merged. Refresh asks for the package's info by its id, and the answer is passed on through
 * PackagesInfoGetReceived to the info view. Download keeps the local path in a field and asks for
 * the package file; when the answer arrives, its response stream is copied to that path.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Files;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Packages;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Packages.Package
{
    /// <summary>
    /// One package of the server: its view shows the package's info; its file can be downloaded.
    /// </summary>
    internal sealed class PackageScopeNode : ScopeNodeBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private RestApiModel model;
        /// <summary>
        /// Set by Download and read by OnFilesGetReceived when the answer to the file request
        /// arrives.
        /// </summary>
        private string downloadPath;

        public event EventHandler<PackagesInfoGetEventArgs> PackagesInfoGetReceived;

        public PackageScopeNode(ServerData serverData) : base(serverData, true)
        {
            log.Trace();
            model = new RestApiModel(serverData);

            ImageId = (int)ImageType.PACKAGE;
            EnabledStandardVerbs = StandardVerbs.Refresh;

            model.PackagesInfoGetSending += OnRequestSending;
            model.FilesGetSending += OnRequestSending;
            model.PackagesInfoGetReceiving += OnRequestReceiving;
            model.FilesGetReceiving += OnRequestReceiving;
            model.PackagesInfoGetReceived += OnPackagesInfoGetReceived;
            model.FilesGetReceived += OnFilesGetReceived;

            ViewDescriptions.Add(new FormViewDescription
            {
                DisplayName = "Package info",
                ViewType = typeof(PackageInfoView),
                ControlType = typeof(PropertyViewControl)
            });
            ViewDescriptions.DefaultIndex = 0;

            ActionsPaneItems.Add(new Microsoft.ManagementConsole.Action("Download", "Download the package file", (int)ImageType.DOWNLOAD_ICON, new System.Action(OnDownloadClick)));
        }

        public PackagesGet.JsonPackage Package { get; private set; }

        /// <summary>
        /// Cleared before the package list is merged; Update sets it again.
        /// </summary>
        public bool UpdatedTag { get; set; }

        public void Update(PackagesGet.JsonPackage package)
        {
            log.Trace();
            Package = package;
            DisplayName = package.filename;
            SubItemDisplayNames.Clear();
            // The sub-items line up with the ID and Description columns of the packages list view.
            SubItemDisplayNames.AddRange(new[] { package.id.ToString(), package.description });
            UpdatedTag = true;
        }

        public override void Refresh()
        {
            log.Trace();
            // Uses the id from the last Update.
            model.PackagesInfoGetRequest(Package.id);
        }

        private void OnPackagesInfoGetReceived(object sender, PackagesInfoGetEventArgs e)
        {
            log.Trace();
            var handler = PackagesInfoGetReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnDownloadClick()
        {
            log.Trace();
            // The suggested name is the last part of the package's path, so "packages/a.pkg"
            // becomes "a.pkg".
            var dialog = new SaveFileDialog { FileName = Path.GetFileName(Package.filename) };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Download(dialog.FileName);
            }
        }

        /// <summary>
        /// Saves the package's file from the server to a local path.
        /// </summary>
        internal void Download(string localPath)
        {
            log.Trace();
            downloadPath = localPath;
            model.FilesGetRequest(Package.filename);
        }

        private void OnFilesGetReceived(object sender, FilesGetEventArgs e)
        {
            log.Trace();

            if (!e.IsOk)
            {
                // Errors go through the packages node's shared ShowError, which adds the
                // exception's message when there is one.
                PackagesScopeNode.ShowError("Failed to download " + Package.filename, e);
                return;
            }
            // The using blocks dispose the file, the stream and the response in the reverse order
            // of opening, even when the copy throws. File.Create replaces any file already at the
            // path.
            using (var response = e.Response)
            using (var stream = response.GetResponseStream())
            using (var file = File.Create(downloadPath))
            {
                stream.CopyTo(file);
            }
        }
    }
}
