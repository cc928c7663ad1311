/*
 * Sends the requests behind the session nodes: the session table, one session's info and screen
 * XML, the TIP recording state, switching a session's user log, and listing, downloading and
 * deleting TIP recordings. Each public method raises Sending, replaces the stored request of its
 * kind with a new object over serverData, forwards Receiving, attaches a private handler and
 * starts the request without waiting. The handlers read each answer from the sending request and
 * raise the model's Received event with the model as sender.
 */
using System;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Sessions;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer
{
    internal sealed partial class RestApiModel
    {
        /// <summary>
        /// Each field keeps only the latest request of its kind. The handlers below read their
        /// answers from their sender, never from these fields, so a newer request replacing a field
        /// does not take an older request's answer.
        /// </summary>
        private SessionsTableGet restSessionsTableGet;
        private SessionsInfoGet restSessionsInfoGet;
        private SessionsXmlGet restSessionsXmlGet;
        private LogTipStatusGet restLogTipStatusGet;
        private LogUserlogConfigPut restLogUserlogConfigPut;
        private LogTipRecordingsListGet restLogTipRecordingsListGet;
        private LogTipRecordingsDownloadGet restLogTipRecordingsDownloadGet;
        private LogTipRecordingsDeletePut restLogTipRecordingsDeletePut;

        #region SessionsTableGet
        public event EventHandler SessionsTableGetSending;
        public event EventHandler SessionsTableGetReceiving;
        public event EventHandler<SessionsTableGetEventArgs> SessionsTableGetReceived;

        /// <summary>
        /// Raises Sending, then starts an asynchronous GET for the session table: its columns and one
        /// row per session.
        /// </summary>
        public void SessionsTableGetRequest()
        {
            log.Trace();

            EventHandler handler = SessionsTableGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            restSessionsTableGet = new SessionsTableGet(serverData);
            // This adds the delegate SessionsTableGetReceiving holds at this moment. Only
            // subscribers present when the request is sent hear its Receiving, and an empty event
            // adds nothing.
            restSessionsTableGet.ResponseReceiving += SessionsTableGetReceiving;
            restSessionsTableGet.ResponseReceived += OnSessionsTableGetResponseReceived;
            restSessionsTableGet.GetResponseAsync();
        }

        void OnSessionsTableGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<SessionsTableGetEventArgs> handler = SessionsTableGetReceived;
            // The table is deserialized from the request that raised the event. If the table is
            // requested twice before the first answer arrives, each Received event carries the
            // table of its own request.
            handler?.Invoke(this, new SessionsTableGetEventArgs(e) { ResponseData = ((SessionsTableGet)sender).DeserializeResponse() });
        }
        #endregion // SessionsTableGet

        #region SessionsInfoGet
        public event EventHandler SessionsInfoGetSending;
        public event EventHandler SessionsInfoGetReceiving;
        public event EventHandler<SessionsInfoGetEventArgs> SessionsInfoGetReceived;

        /// <summary>
        /// Raises Sending, then starts an asynchronous GET for one session's info.
        /// </summary>
        public void SessionsInfoGetRequest(string sessionId)
        {
            log.Trace();

            EventHandler handler = SessionsInfoGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            // The session id is given to the request at construction. The model does not keep it,
            // and the event arguments built below carry no id, so subscribers must match each
            // answer to the session they asked for.
            restSessionsInfoGet = new SessionsInfoGet(serverData, sessionId);
            restSessionsInfoGet.ResponseReceiving += SessionsInfoGetReceiving;
            restSessionsInfoGet.ResponseReceived += OnSessionsInfoGetResponseReceived;
            restSessionsInfoGet.GetResponseAsync();
        }

        void OnSessionsInfoGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<SessionsInfoGetEventArgs> handler = SessionsInfoGetReceived;
            // The info is deserialized from the sending request, so info asked for two sessions in
            // quick succession stays with the right request.
            handler?.Invoke(this, new SessionsInfoGetEventArgs(e) { ResponseData = ((SessionsInfoGet)sender).DeserializeResponse() });
        }
        #endregion // SessionsInfoGet

        #region SessionsXmlGet
        public event EventHandler SessionsXmlGetSending;
        public event EventHandler SessionsXmlGetReceiving;
        public event EventHandler<SessionsXmlGetEventArgs> SessionsXmlGetReceived;

        /// <summary>
        /// Raises Sending, then starts an asynchronous GET for one session's screen XML.
        /// </summary>
        public void SessionsXmlGetRequest(string sessionId)
        {
            log.Trace();

            EventHandler handler = SessionsXmlGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            // As with info, the session id is handed to the request object and not stored by the
            // model.
            restSessionsXmlGet = new SessionsXmlGet(serverData, sessionId);
            restSessionsXmlGet.ResponseReceiving += SessionsXmlGetReceiving;
            restSessionsXmlGet.ResponseReceived += OnSessionsXmlGetResponseReceived;
            restSessionsXmlGet.GetResponseAsync();
        }

        void OnSessionsXmlGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<SessionsXmlGetEventArgs> handler = SessionsXmlGetReceived;
            // The screen XML is read as the response text, not deserialized, so subscribers
            // receive the XML as a string and parse it themselves.
            handler?.Invoke(this, new SessionsXmlGetEventArgs(e) { ResponseData = ((SessionsXmlGet)sender).GetResponseText() });
        }
        #endregion // SessionsXmlGet

        #region LogTipStatusGet
        public event EventHandler LogTipStatusGetSending;
        public event EventHandler LogTipStatusGetReceiving;
        public event EventHandler<LogTipStatusGetEventArgs> LogTipStatusGetReceived;

        /// <summary>
        /// Raises Sending, then starts an asynchronous GET for the TIP recording state of every session.
        /// </summary>
        public void LogTipStatusGetRequest()
        {
            log.Trace();

            EventHandler handler = LogTipStatusGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            restLogTipStatusGet = new LogTipStatusGet(serverData);
            restLogTipStatusGet.ResponseReceiving += LogTipStatusGetReceiving;
            restLogTipStatusGet.ResponseReceived += OnLogTipStatusGetResponseReceived;
            // This request is started without a session id; one answer describes all sessions.
            restLogTipStatusGet.GetResponseAsync();
        }

        void OnLogTipStatusGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<LogTipStatusGetEventArgs> handler = LogTipStatusGetReceived;
            // The TIP status is deserialized from the request that raised the event, not from
            // restLogTipStatusGet.
            handler?.Invoke(this, new LogTipStatusGetEventArgs(e) { ResponseData = ((LogTipStatusGet)sender).DeserializeResponse() });
        }
        #endregion // LogTipStatusGet

        #region LogUserlogConfigPut
        public event EventHandler LogUserlogConfigPutSending;
        public event EventHandler LogUserlogConfigPutReceiving;
        public event EventHandler<RestApiEventArgs> LogUserlogConfigPutReceived;

        /// <summary>
        /// Raises Sending, then starts an asynchronous PUT that turns a session's user log on or off.
        /// </summary>
        public void LogUserlogConfigPutRequest(string sessionId, bool enable)
        {
            log.Trace();

            EventHandler handler = LogUserlogConfigPutSending;
            handler?.Invoke(this, EventArgs.Empty);

            // Both flags come from the single bool, so exactly one of them is true. For example,
            // enable true gives enable: true and disable: false, and enable false gives enable:
            // false and disable: true. The request is never built with both flags set or with
            // neither.
            restLogUserlogConfigPut = new LogUserlogConfigPut(serverData, sessionId, enable: enable, disable: !enable);
            restLogUserlogConfigPut.ResponseReceiving += LogUserlogConfigPutReceiving;
            restLogUserlogConfigPut.ResponseReceived += OnLogUserlogConfigPutResponseReceived;
            restLogUserlogConfigPut.GetResponseAsync();
        }

        void OnLogUserlogConfigPutResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<RestApiEventArgs> handler = LogUserlogConfigPutReceived;
            // This handler reads no body from the user-log put; subscribers get the request's own
            // event arguments.
            handler?.Invoke(this, e);
        }
        #endregion // LogUserlogConfigPut

        #region LogTipRecordingsListGet
        public event EventHandler LogTipRecordingsListGetSending;
        public event EventHandler LogTipRecordingsListGetReceiving;
        public event EventHandler<LogTipRecordingsListGetEventArgs> LogTipRecordingsListGetReceived;

        /// <summary>
        /// Raises Sending, then starts an asynchronous GET for the list of TIP recordings.
        /// </summary>
        public void LogTipRecordingsListGetRequest()
        {
            log.Trace();

            EventHandler handler = LogTipRecordingsListGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            restLogTipRecordingsListGet = new LogTipRecordingsListGet(serverData);
            restLogTipRecordingsListGet.ResponseReceiving += LogTipRecordingsListGetReceiving;
            restLogTipRecordingsListGet.ResponseReceived += OnLogTipRecordingsListGetResponseReceived;
            // Like the others, this list request starts without waiting; its answer arrives
            // through the handler below.
            restLogTipRecordingsListGet.GetResponseAsync();
        }

        void OnLogTipRecordingsListGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<LogTipRecordingsListGetEventArgs> handler = LogTipRecordingsListGetReceived;
            // The list is deserialized from the request that raised the event, so overlapping list
            // requests each report their own list.
            handler?.Invoke(this, new LogTipRecordingsListGetEventArgs(e) { ResponseData = ((LogTipRecordingsListGet)sender).DeserializeResponse() });
        }
        #endregion // LogTipRecordingsListGet

        #region LogTipRecordingsDownloadGet
        public event EventHandler LogTipRecordingsDownloadGetSending;
        public event EventHandler LogTipRecordingsDownloadGetReceiving;
        public event EventHandler<LogTipRecordingsDownloadGetEventArgs> LogTipRecordingsDownloadGetReceived;

        /// <summary>
        /// Raises Sending, then starts an asynchronous GET for one TIP recording; the Received event
        /// hands on the raw response to be read as a stream.
        /// </summary>
        public void LogTipRecordingsDownloadGetRequest(string path)
        {
            log.Trace();

            EventHandler handler = LogTipRecordingsDownloadGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            // The path picks the recording to fetch and goes to the request object unchanged.
            restLogTipRecordingsDownloadGet = new LogTipRecordingsDownloadGet(serverData, path);
            restLogTipRecordingsDownloadGet.ResponseReceiving += LogTipRecordingsDownloadGetReceiving;
            restLogTipRecordingsDownloadGet.ResponseReceived += OnLogTipRecordingsDownloadGetResponseReceived;
            // 600 seconds is ten minutes for a recording download. It is set before
            // GetResponseAsync starts the request. Other session requests here set no timeout and
            // keep the request object's own default.
            restLogTipRecordingsDownloadGet.TimeoutInSeconds = 600;
            restLogTipRecordingsDownloadGet.GetResponseAsync();
        }

        void OnLogTipRecordingsDownloadGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<LogTipRecordingsDownloadGetEventArgs> handler = LogTipRecordingsDownloadGetReceived;
            // The Response is passed on unread, so reading the recording falls entirely to
            // LogTipRecordingsDownloadGetReceived subscribers. Nothing in the model reads it.
            handler?.Invoke(this, new LogTipRecordingsDownloadGetEventArgs(e) { Response = ((LogTipRecordingsDownloadGet)sender).Response });
        }
        #endregion // LogTipRecordingsDownloadGet

        #region LogTipRecordingsDeletePut
        public event EventHandler LogTipRecordingsDeletePutSending;
        public event EventHandler LogTipRecordingsDeletePutReceiving;
        public event EventHandler<RestApiEventArgs> LogTipRecordingsDeletePutReceived;

        /// <summary>
        /// Raises Sending, then starts an asynchronous PUT that deletes one TIP recording.
        /// </summary>
        public void LogTipRecordingsDeletePutRequest(string path)
        {
            log.Trace();

            EventHandler handler = LogTipRecordingsDeletePutSending;
            handler?.Invoke(this, EventArgs.Empty);

            // The path names the recording to delete. The delete goes out as a PUT, and this model
            // only relays its answer.
            restLogTipRecordingsDeletePut = new LogTipRecordingsDeletePut(serverData, path);
            restLogTipRecordingsDeletePut.ResponseReceiving += LogTipRecordingsDeletePutReceiving;
            restLogTipRecordingsDeletePut.ResponseReceived += OnLogTipRecordingsDeletePutResponseReceived;
            restLogTipRecordingsDeletePut.GetResponseAsync();
        }

        void OnLogTipRecordingsDeletePutResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<RestApiEventArgs> handler = LogTipRecordingsDeletePutReceived;
            // This handler reads nothing from the delete answer; subscribers get the request's
            // event arguments with the model as sender.
            handler?.Invoke(this, e);
        }
        #endregion // LogTipRecordingsDeletePut
    }
}
