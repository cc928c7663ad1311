/*
 * Sends the requests behind the monitor nodes: adding and removing a named log viewer, reading and
 * setting a monitor's log level, and reading the list of level values. Every request except the
 * viewer removal starts asynchronously and reports back through a private handler that raises the
 * model's Received event. The removal blocks until it gets its answer and raises Receiving and
 * Received itself before it returns. Level and level-value answers are deserialized from the
 * request that raised the event, while the viewer and put answers pass on the request's event
 * arguments unchanged.
 */
using System;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer
{
    /// <summary>
    /// The requests of the monitor nodes: each raises Sending, then starts an asynchronous request;
    /// Receiving and Received follow when the answer comes back.
    /// </summary>
    internal sealed partial class RestApiModel
    {
        /// <summary>
        /// Each field keeps only the latest request of its kind. The removal handler reads its
        /// answer through restLogViewerRemoveDelete rather than through its sender, which works
        /// because the removal runs synchronously: the field still holds the request just sent when
        /// that handler runs.
        /// </summary>
        private LogViewerAddPost restLogViewerAddPost;
        private LogViewerRemoveDelete restLogViewerRemoveDelete;
        private LogMonitorLevelGet restLogMonitorLevelGet;
        private LogMonitorLevelPut restLogMonitorLevelPut;
        private LogLevelValuesGet restLogLevelValuesGet;

        #region LogViewerAddPost
        public event EventHandler LogViewerAddPostSending;
        public event EventHandler LogViewerAddPostReceiving;
        public event EventHandler<RestApiEventArgs> LogViewerAddPostReceived;

        public void LogViewerAddPostRequest(string name, int port)
        {
            log.Trace();

            EventHandler handler = LogViewerAddPostSending;
            handler?.Invoke(this, EventArgs.Empty);

            // The viewer name and port are given to the request object when it is built; the model
            // keeps neither.
            restLogViewerAddPost = new LogViewerAddPost(serverData, name, port);
            // This adds the delegate the Receiving event holds at this moment, so subscribers
            // added after the request is sent do not hear this request's Receiving. If there are
            // none, nothing is added.
            restLogViewerAddPost.ResponseReceiving += LogViewerAddPostReceiving;
            restLogViewerAddPost.ResponseReceived += OnLogViewerAddPostResponseReceived;
            restLogViewerAddPost.GetResponseAsync();
        }

        void OnLogViewerAddPostResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<RestApiEventArgs> handler = LogViewerAddPostReceived;
            handler?.Invoke(this, e);
        }
        #endregion // LogViewerAddPost

        #region LogViewerRemoveDelete
        public event EventHandler LogViewerRemoveDeleteSending;
        public event EventHandler LogViewerRemoveDeleteReceiving;
        public event EventHandler<RestApiEventArgs> LogViewerRemoveDeleteReceived;

        /// <summary>
        /// Unlike the others this request waits for its answer (5 s at most): it is sent as the
        /// console closes, when a request left to a worker thread would end with the process.
        /// </summary>
        public void LogViewerRemoveDeleteRequest(string name)
        {
            log.Trace();

            EventHandler handler = LogViewerRemoveDeleteSending;
            handler?.Invoke(this, EventArgs.Empty);

            restLogViewerRemoveDelete = new LogViewerRemoveDelete(serverData, name);
            // The timeout is set before GetResponseSync, because that call holds the calling
            // thread until the answer arrives or the limit runs out.
            restLogViewerRemoveDelete.TimeoutInSeconds = 5;
            restLogViewerRemoveDelete.GetResponseSync();
            // No ResponseReceiving or ResponseReceived subscription is made for this request. Once
            // the blocking call returns, the model raises Receiving itself with the request object
            // as sender, and then calls the Received handler directly with event arguments built
            // from the same request.
            LogViewerRemoveDeleteReceiving?.Invoke(restLogViewerRemoveDelete, EventArgs.Empty);
            OnLogViewerRemoveDeleteResponseReceived(restLogViewerRemoveDelete, new RestApiEventArgs(restLogViewerRemoveDelete));
        }

        void OnLogViewerRemoveDeleteResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            // The answer has no body; reading it frees the connection for the next request.
            restLogViewerRemoveDelete.GetResponseText();
            EventHandler<RestApiEventArgs> handler = LogViewerRemoveDeleteReceived;
            handler?.Invoke(this, e);
        }
        #endregion // LogViewerRemoveDelete

        #region LogMonitorLevelGet
        public event EventHandler LogMonitorLevelGetSending;
        public event EventHandler LogMonitorLevelGetReceiving;
        public event EventHandler<LogMonitorLevelGetEventArgs> LogMonitorLevelGetReceived;

        public void LogMonitorLevelGetRequest()
        {
            log.Trace();

            EventHandler handler = LogMonitorLevelGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            restLogMonitorLevelGet = new LogMonitorLevelGet(serverData);
            // As with the other requests, Receiving subscribers are taken as they stand when the
            // request is sent.
            restLogMonitorLevelGet.ResponseReceiving += LogMonitorLevelGetReceiving;
            restLogMonitorLevelGet.ResponseReceived += OnLogMonitorLevelGetResponseReceived;
            restLogMonitorLevelGet.GetResponseAsync();
        }

        void OnLogMonitorLevelGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<LogMonitorLevelGetEventArgs> handler = LogMonitorLevelGetReceived;
            // The level is deserialized from the sending request. If a second level request
            // replaces the field before the first one answers, each Received event still carries
            // the level of its own request.
            handler?.Invoke(this, new LogMonitorLevelGetEventArgs(e) { ResponseData = ((LogMonitorLevelGet)sender).DeserializeResponse() });
        }
        #endregion // LogMonitorLevelGet

        #region LogMonitorLevelPut
        public event EventHandler LogMonitorLevelPutSending;
        public event EventHandler LogMonitorLevelPutReceiving;
        public event EventHandler<RestApiEventArgs> LogMonitorLevelPutReceived;

        public void LogMonitorLevelPutRequest(string name, string level)
        {
            log.Trace();

            EventHandler handler = LogMonitorLevelPutSending;
            handler?.Invoke(this, EventArgs.Empty);

            // The monitor name and the level go to the request as plain strings, unchanged by the
            // model.
            restLogMonitorLevelPut = new LogMonitorLevelPut(serverData, name, level);
            restLogMonitorLevelPut.ResponseReceiving += LogMonitorLevelPutReceiving;
            restLogMonitorLevelPut.ResponseReceived += OnLogMonitorLevelPutResponseReceived;
            restLogMonitorLevelPut.GetResponseAsync();
        }

        void OnLogMonitorLevelPutResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<RestApiEventArgs> handler = LogMonitorLevelPutReceived;
            // This handler reads no body from the level put, so subscribers get the request's own
            // event arguments with the model as sender.
            handler?.Invoke(this, e);
        }
        #endregion // LogMonitorLevelPut

        #region LogLevelValuesGet
        public event EventHandler LogLevelValuesGetSending;
        public event EventHandler LogLevelValuesGetReceiving;
        public event EventHandler<LogLevelValuesGetEventArgs> LogLevelValuesGetReceived;

        public void LogLevelValuesGetRequest()
        {
            log.Trace();

            EventHandler handler = LogLevelValuesGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            restLogLevelValuesGet = new LogLevelValuesGet(serverData);
            restLogLevelValuesGet.ResponseReceiving += LogLevelValuesGetReceiving;
            restLogLevelValuesGet.ResponseReceived += OnLogLevelValuesGetResponseReceived;
            restLogLevelValuesGet.GetResponseAsync();
        }

        void OnLogLevelValuesGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<LogLevelValuesGetEventArgs> handler = LogLevelValuesGetReceived;
            // The level values are deserialized from the request that raised the event, so
            // overlapping requests each report their own list.
            handler?.Invoke(this, new LogLevelValuesGetEventArgs(e) { ResponseData = ((LogLevelValuesGet)sender).DeserializeResponse() });
        }
        #endregion // LogLevelValuesGet
    }
}
