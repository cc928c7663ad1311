using System;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer
{
    internal sealed partial class RestApiModel
    {
        private LogPropertiesGet restLogPropertiesGet;
        private LogPropertiesPost restLogPropertiesPost;
        private LogTipGet restLogTipGet;

        #region LogPropertiesGet
        public event EventHandler LogPropertiesGetSending;
        public event EventHandler LogPropertiesGetReceiving;
        public event EventHandler<LogPropertiesGetEventArgs> LogPropertiesGetReceived;

        /// <summary>
        /// Raises Sending, then starts an asynchronous GET for the log properties text.
        /// </summary>
        public void LogPropertiesGetRequest()
        {
            log.Trace();

            EventHandler handler = LogPropertiesGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            restLogPropertiesGet = new LogPropertiesGet(serverData);
            restLogPropertiesGet.ResponseReceiving += LogPropertiesGetReceiving;
            restLogPropertiesGet.ResponseReceived += OnLogPropertiesGetResponseReceived;
            restLogPropertiesGet.GetResponseAsync();
        }

        void OnLogPropertiesGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<LogPropertiesGetEventArgs> handler = LogPropertiesGetReceived;
            // Read from sender, not from the field: when two requests of a kind overlap (a node's
            // expand and its view), each answer is read, and its connection freed, by its own event.
            handler?.Invoke(this, new LogPropertiesGetEventArgs(e) { ResponseData = ((LogPropertiesGet)sender).GetResponseText() });
        }
        #endregion // LogPropertiesGet

        #region LogPropertiesPost
        public event EventHandler LogPropertiesPostSending;
        public event EventHandler LogPropertiesPostReceiving;
        public event EventHandler<RestApiEventArgs> LogPropertiesPostReceived;

        /// <summary>
        /// Raises Sending, then starts an asynchronous POST that saves the log properties text.
        /// </summary>
        public void LogPropertiesPostRequest(string value)
        {
            log.Trace();

            EventHandler handler = LogPropertiesPostSending;
            handler?.Invoke(this, EventArgs.Empty);

            restLogPropertiesPost = new LogPropertiesPost(serverData);
            restLogPropertiesPost.SetRequestBody(value);
            restLogPropertiesPost.ResponseReceiving += LogPropertiesPostReceiving;
            restLogPropertiesPost.ResponseReceived += OnLogPropertiesPostResponseReceived;
            restLogPropertiesPost.GetResponseAsync();
        }

        void OnLogPropertiesPostResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<RestApiEventArgs> handler = LogPropertiesPostReceived;
            handler?.Invoke(this, e);
        }
        #endregion // LogPropertiesPost

        #region LogTipGet
        public event EventHandler LogTipGetSending;
        public event EventHandler LogTipGetReceiving;
        public event EventHandler<LogTipGetEventArgs> LogTipGetReceived;

        /// <summary>
        /// Raises Sending, then starts an asynchronous GET for a session's TIP record; the
        /// Received event hands on the raw response to be read as a stream.
        /// </summary>
        public void LogTipGetRequest(string sessionId)
        {
            log.Trace();

            EventHandler handler = LogTipGetSending;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }

            restLogTipGet = new LogTipGet(serverData, sessionId);
            restLogTipGet.ResponseReceiving += LogTipGetReceiving;
            restLogTipGet.ResponseReceived += OnLogTipGetResponseReceived;
            restLogTipGet.TimeoutInSeconds = 600;
            restLogTipGet.GetResponseAsync();
        }

        void OnLogTipGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<LogTipGetEventArgs> handler = LogTipGetReceived;
            handler?.Invoke(this, new LogTipGetEventArgs(e) { Response = ((LogTipGet)sender).Response });
        }
        #endregion // LogTipGet
    }
}
