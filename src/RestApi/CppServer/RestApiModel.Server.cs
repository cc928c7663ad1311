/*
 * Each request method here raises Sending, replaces the stored request of its kind with a new
 * object over serverData, forwards Receiving, attaches a lambda that raises the model's Received
 * event, and then starts the request without waiting. Each lambda raises its event with the model
 * as sender and takes the answer from its own s argument. Status and support metadata answers are
 * deserialized and troubleshooting is read as text. Stop, restart and reset pass on their event
 * arguments unchanged, and support data hands on the raw Response.
 */
using System;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Engine;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Stats;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Troubleshoot;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer
{
    /// <summary>
    /// The requests of a server node: engine status, stop, restart, statistics reset,
    /// troubleshooting text and support data. Answers are read from the sender, the request they
    /// belong to, so that a request sent before the previous one answered does not take its
    /// answer; support data may take minutes.
    /// </summary>
    internal sealed partial class RestApiModel
    {
        /// <summary>
        /// Each field keeps only the latest request of its kind. The lambdas do not read these
        /// fields, so replacing one while its request is in flight is harmless to that request.
        /// </summary>
        private LogStatusGet restLogStatusGet;
        private EngineStopPut restEngineStopPut;
        private EngineRestartPut restEngineRestartPut;
        private StatsResetPut restStatsResetPut;
        private LogTroubleshootGet restLogTroubleshootGet;
        private SupportMetaGet restSupportMetaGet;
        private SupportGet restSupportGet;

        #region LogStatusGet
        public event EventHandler LogStatusGetSending;
        public event EventHandler LogStatusGetReceiving;
        public event EventHandler<LogStatusGetEventArgs> LogStatusGetReceived;

        public void LogStatusGetRequest()
        {
            log.Trace();
            LogStatusGetSending?.Invoke(this, EventArgs.Empty);
            restLogStatusGet = new LogStatusGet(serverData);
            // This adds the delegate LogStatusGetReceiving holds at this moment, so only
            // subscribers present when the request is sent hear its Receiving.
            restLogStatusGet.ResponseReceiving += LogStatusGetReceiving;
            // The lambda cannot be detached and stays with this request object. It looks up
            // LogStatusGetReceived only when the answer arrives, so subscribers added after
            // sending still get the result.
            restLogStatusGet.ResponseReceived += (s, e) => LogStatusGetReceived?.Invoke(this, new LogStatusGetEventArgs(e) { ResponseData = ((LogStatusGet)s).DeserializeResponse() });
            restLogStatusGet.GetResponseAsync();
        }
        #endregion // LogStatusGet

        #region EngineStopPut
        public event EventHandler EngineStopPutSending;
        public event EventHandler EngineStopPutReceiving;
        public event EventHandler<RestApiEventArgs> EngineStopPutReceived;

        public void EngineStopPutRequest()
        {
            log.Trace();
            EngineStopPutSending?.Invoke(this, EventArgs.Empty);
            restEngineStopPut = new EngineStopPut(serverData);
            restEngineStopPut.ResponseReceiving += EngineStopPutReceiving;
            // This lambda reads nothing from the stop answer; subscribers get the request's event
            // arguments with the model, not the request, as sender.
            restEngineStopPut.ResponseReceived += (s, e) => EngineStopPutReceived?.Invoke(this, e);
            restEngineStopPut.GetResponseAsync();
        }
        #endregion // EngineStopPut

        #region EngineRestartPut
        public event EventHandler EngineRestartPutSending;
        public event EventHandler EngineRestartPutReceiving;
        public event EventHandler<RestApiEventArgs> EngineRestartPutReceived;

        public void EngineRestartPutRequest()
        {
            log.Trace();
            EngineRestartPutSending?.Invoke(this, EventArgs.Empty);
            restEngineRestartPut = new EngineRestartPut(serverData);
            restEngineRestartPut.ResponseReceiving += EngineRestartPutReceiving;
            // Restart follows the same wiring as stop: the answer is relayed without reading a
            // body.
            restEngineRestartPut.ResponseReceived += (s, e) => EngineRestartPutReceived?.Invoke(this, e);
            restEngineRestartPut.GetResponseAsync();
        }
        #endregion // EngineRestartPut

        #region StatsResetPut
        public event EventHandler StatsResetPutSending;
        public event EventHandler StatsResetPutReceiving;
        public event EventHandler<RestApiEventArgs> StatsResetPutReceived;

        public void StatsResetPutRequest()
        {
            log.Trace();
            StatsResetPutSending?.Invoke(this, EventArgs.Empty);
            restStatsResetPut = new StatsResetPut(serverData);
            restStatsResetPut.ResponseReceiving += StatsResetPutReceiving;
            // The reset answer is relayed the same way, with no body read.
            restStatsResetPut.ResponseReceived += (s, e) => StatsResetPutReceived?.Invoke(this, e);
            restStatsResetPut.GetResponseAsync();
        }
        #endregion // StatsResetPut

        #region LogTroubleshootGet
        public event EventHandler LogTroubleshootGetSending;
        public event EventHandler LogTroubleshootGetReceiving;
        public event EventHandler<LogTroubleshootGetEventArgs> LogTroubleshootGetReceived;

        public void LogTroubleshootGetRequest()
        {
            log.Trace();
            LogTroubleshootGetSending?.Invoke(this, EventArgs.Empty);
            restLogTroubleshootGet = new LogTroubleshootGet(serverData);
            restLogTroubleshootGet.ResponseReceiving += LogTroubleshootGetReceiving;
            // The troubleshooting answer is read as plain text with GetResponseText rather than
            // deserialized, so subscribers receive a string.
            restLogTroubleshootGet.ResponseReceived += (s, e) => LogTroubleshootGetReceived?.Invoke(this, new LogTroubleshootGetEventArgs(e) { ResponseData = ((LogTroubleshootGet)s).GetResponseText() });
            restLogTroubleshootGet.GetResponseAsync();
        }
        #endregion // LogTroubleshootGet

        #region SupportMetaGet
        public event EventHandler SupportMetaGetSending;
        public event EventHandler SupportMetaGetReceiving;
        public event EventHandler<SupportMetaGetEventArgs> SupportMetaGetReceived;

        public void SupportMetaGetRequest()
        {
            log.Trace();
            SupportMetaGetSending?.Invoke(this, EventArgs.Empty);
            restSupportMetaGet = new SupportMetaGet(serverData);
            restSupportMetaGet.ResponseReceiving += SupportMetaGetReceiving;
            restSupportMetaGet.ResponseReceived += (s, e) => SupportMetaGetReceived?.Invoke(this, new SupportMetaGetEventArgs(e) { ResponseData = ((SupportMetaGet)s).DeserializeResponse() });
            // 600 seconds is ten minutes. The limit is set before GetResponseAsync, the call that
            // starts the request.
            restSupportMetaGet.TimeoutInSeconds = 600;
            restSupportMetaGet.GetResponseAsync();
        }
        #endregion // SupportMetaGet

        #region SupportGet
        public event EventHandler SupportGetSending;
        public event EventHandler SupportGetReceiving;
        public event EventHandler<SupportGetEventArgs> SupportGetReceived;

        public void SupportGetRequest()
        {
            log.Trace();
            SupportGetSending?.Invoke(this, EventArgs.Empty);
            restSupportGet = new SupportGet(serverData);
            restSupportGet.ResponseReceiving += SupportGetReceiving;
            // The raw Response is passed on unread, so support data is not loaded by the model.
            // Reading the content falls to SupportGetReceived subscribers.
            restSupportGet.ResponseReceived += (s, e) => SupportGetReceived?.Invoke(this, new SupportGetEventArgs(e) { Response = ((SupportGet)s).Response });
            // Same ten-minute limit as the metadata request, also set before the request starts.
            restSupportGet.TimeoutInSeconds = 600;
            restSupportGet.GetResponseAsync();
        }
        #endregion // SupportGet
    }
}
