/*
 * Sends the requests behind the package and file nodes: listing packages, reading one package's
 * info by id, and getting, probing with HEAD or uploading a file by path. Each method raises
 * Sending, replaces the stored request of its kind with a new one over serverData, forwards
 * Receiving, attaches a private handler and starts the request without waiting. Package answers
 * reach subscribers already deserialized. File get and HEAD answers pass on the request's Response
 * object unread, and the upload passes on its event arguments unchanged.
 */
using System;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Files;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Packages;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer
{
    internal sealed partial class RestApiModel
    {
        /// <summary>
        /// Each field keeps only the latest request of its kind. The handlers read each answer from
        /// their sender, so replacing a field while its request is in flight does not lose that
        /// answer.
        /// </summary>
        private PackagesGet restPackagesGet;
        private PackagesInfoGet restPackagesInfoGet;
        private FilesGet restFilesGet;
        private FilesHead restFilesHead;
        private FilesPut restFilesPut;

        #region PackagesGet
        public event EventHandler PackagesGetSending;
        public event EventHandler PackagesGetReceiving;
        public event EventHandler<PackagesGetEventArgs> PackagesGetReceived;

        public void PackagesGetRequest()
        {
            log.Trace();

            EventHandler handler = PackagesGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            restPackagesGet = new PackagesGet(serverData);
            // This adds the delegate PackagesGetReceiving holds at this moment. Later subscribers
            // miss this request's Receiving, and detaching afterwards does not remove a handler
            // that has already been added.
            restPackagesGet.ResponseReceiving += PackagesGetReceiving;
            restPackagesGet.ResponseReceived += OnPackagesGetResponseReceived;
            restPackagesGet.GetResponseAsync();
        }

        void OnPackagesGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<PackagesGetEventArgs> handler = PackagesGetReceived;
            // Read from sender, not from the field: when two requests of a kind overlap (a node's
            // expand and its view), each answer is read, and its connection freed, by its own event.
            handler?.Invoke(this, new PackagesGetEventArgs(e) { ResponseData = ((PackagesGet)sender).DeserializeResponse() });
        }
        #endregion // PackagesGet

        #region PackagesInfoGet
        public event EventHandler PackagesInfoGetSending;
        public event EventHandler PackagesInfoGetReceiving;
        public event EventHandler<PackagesInfoGetEventArgs> PackagesInfoGetReceived;

        public void PackagesInfoGetRequest(int id)
        {
            log.Trace();

            EventHandler handler = PackagesInfoGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            // The package id is handed to the request object at construction; the model keeps no
            // copy of it.
            restPackagesInfoGet = new PackagesInfoGet(serverData, id);
            restPackagesInfoGet.ResponseReceiving += PackagesInfoGetReceiving;
            restPackagesInfoGet.ResponseReceived += OnPackagesInfoGetResponseReceived;
            restPackagesInfoGet.GetResponseAsync();
        }

        void OnPackagesInfoGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<PackagesInfoGetEventArgs> handler = PackagesInfoGetReceived;
            // The info is read from the sending request, so if info for two ids is requested
            // before the first answer arrives, each Received event carries the info of its own id.
            handler?.Invoke(this, new PackagesInfoGetEventArgs(e) { ResponseData = ((PackagesInfoGet)sender).DeserializeResponse() });
        }
        #endregion // PackagesInfoGet

        #region FilesGet
        public event EventHandler FilesGetSending;
        public event EventHandler FilesGetReceiving;
        public event EventHandler<FilesGetEventArgs> FilesGetReceived;

        public void FilesGetRequest(string filePath)
        {
            log.Trace();

            EventHandler handler = FilesGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            restFilesGet = new FilesGet(serverData, filePath);
            restFilesGet.ResponseReceiving += FilesGetReceiving;
            restFilesGet.ResponseReceived += OnFilesGetResponseReceived;
            restFilesGet.GetResponseAsync();
        }

        void OnFilesGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<FilesGetEventArgs> handler = FilesGetReceived;
            // The raw Response is passed on without being read here, so reading its content is
            // left to FilesGetReceived subscribers.
            handler?.Invoke(this, new FilesGetEventArgs(e) { Response = ((FilesGet)sender).Response });
        }
        #endregion // FilesGet

        #region FilesHead
        public event EventHandler FilesHeadSending;
        public event EventHandler FilesHeadReceiving;
        public event EventHandler<FilesHeadEventArgs> FilesHeadReceived;

        public void FilesHeadRequest(string filePath)
        {
            log.Trace();

            EventHandler handler = FilesHeadSending;
            handler?.Invoke(this, EventArgs.Empty);

            restFilesHead = new FilesHead(serverData, filePath);
            restFilesHead.ResponseReceiving += FilesHeadReceiving;
            restFilesHead.ResponseReceived += OnFilesHeadResponseReceived;
            restFilesHead.GetResponseAsync();
        }

        void OnFilesHeadResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<FilesHeadEventArgs> handler = FilesHeadReceived;
            // A HEAD answer has no body, so subscribers get the Response itself, from which they
            // read what the server reports about the file.
            handler?.Invoke(this, new FilesHeadEventArgs(e) { Response = ((FilesHead)sender).Response });
        }
        #endregion // FilesHead

        #region FilesPut
        public event EventHandler FilesPutSending;
        public event EventHandler FilesPutReceiving;
        public event EventHandler<RestApiEventArgs> FilesPutReceived;

        public void FilesPutRequest(string filePath, byte[] fileData, string contentType)
        {
            log.Trace();

            EventHandler handler = FilesPutSending;
            handler?.Invoke(this, EventArgs.Empty);

            // The path, bytes and content type all go into the request object when it is built, so
            // no SetRequestBody call follows, unlike the INI put in this class.
            restFilesPut = new FilesPut(serverData, filePath, fileData, contentType);
            restFilesPut.ResponseReceiving += FilesPutReceiving;
            restFilesPut.ResponseReceived += OnFilesPutResponseReceived;
            restFilesPut.GetResponseAsync();
        }

        void OnFilesPutResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<RestApiEventArgs> handler = FilesPutReceived;
            // This handler reads nothing from the upload answer; subscribers get the request's
            // event arguments with the model as sender.
            handler?.Invoke(this, e);
        }
        #endregion // FilesPut
    }
}
