/*
 * Starts REST requests that read and write the engine's INI text and read licensing data, and
 * turns their progress into events of this model. Each request method raises its Sending event,
 * builds a new request object over serverData, keeps it in a field, wires its Receiving and
 * Received events and starts it without waiting. When the answer comes back, a private handler
 * wraps the request's event arguments, adds the response text or deserialized data read from the
 * request that raised the event, and raises the model's Received event with the model as sender.
 */
using System;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Engine;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Licensing;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer
{
    internal sealed partial class RestApiModel
    {
        /// <summary>
        /// Each field holds only the latest request of its kind, and a new call replaces it. An
        /// earlier request still waiting for its answer keeps its own event wiring, so it still
        /// reports when it completes.
        /// </summary>
        private EngineIniGet restEngineIniGet;
        private EngineIniPut restEngineIniPut;
        private LicensingGet restLicensingGet;

        #region EngineIniGet
        public event EventHandler EngineIniGetSending;
        public event EventHandler EngineIniGetReceiving;
        public event EventHandler<EngineIniGetEventArgs> EngineIniGetReceived;

        public void EngineIniGetRequest()
        {
            log.Trace();

            EventHandler handler = EngineIniGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            restEngineIniGet = new EngineIniGet(serverData);
            // Inside the class this adds the delegate that EngineIniGetReceiving holds right now.
            // Only subscribers present when the request is sent hear it, and removing one later
            // does not detach it from this request.
            restEngineIniGet.ResponseReceiving += EngineIniGetReceiving;
            restEngineIniGet.ResponseReceived += OnEngineIniGetResponseReceived;
            restEngineIniGet.GetResponseAsync();
        }

        void OnEngineIniGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<EngineIniGetEventArgs> handler = EngineIniGetReceived;
            // Read from sender, not from the field: when two requests of a kind overlap (a node's
            // expand and its view), each answer is read, and its connection freed, by its own event.
            handler?.Invoke(this, new EngineIniGetEventArgs(e) { ResponseData = ((EngineIniGet)sender).GetResponseText() });
        }
        #endregion // EngineIniGet

        #region EngineIniPut
        public event EventHandler EngineIniPutSending;
        public event EventHandler EngineIniPutReceiving;
        public event EventHandler<RestApiEventArgs> EngineIniPutReceived;

        public void EngineIniPutRequest(string value)
        {
            log.Trace();

            EventHandler handler = EngineIniPutSending;
            handler?.Invoke(this, EventArgs.Empty);

            restEngineIniPut = new EngineIniPut(serverData);
            // The INI text is put into the request body before GetResponseAsync, the call that
            // starts the request.
            restEngineIniPut.SetRequestBody(value);
            restEngineIniPut.ResponseReceiving += EngineIniPutReceiving;
            restEngineIniPut.ResponseReceived += OnEngineIniPutResponseReceived;
            restEngineIniPut.GetResponseAsync();
        }

        void OnEngineIniPutResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<RestApiEventArgs> handler = EngineIniPutReceived;
            // This handler reads no body from the put answer, so subscribers get the request's own
            // event arguments unchanged.
            handler?.Invoke(this, e);
        }
        #endregion // EngineIniPut

        #region LicensingGet
        public event EventHandler LicensingGetSending;
        public event EventHandler LicensingGetReceiving;
        public event EventHandler<LicensingGetEventArgs> LicensingGetReceived;

        public void LicensingGetRequest()
        {
            log.Trace();

            EventHandler handler = LicensingGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            restLicensingGet = new LicensingGet(serverData);
            restLicensingGet.ResponseReceiving += LicensingGetReceiving;
            restLicensingGet.ResponseReceived += OnLicensingGetResponseReceived;
            restLicensingGet.GetResponseAsync();
        }

        void OnLicensingGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<LicensingGetEventArgs> handler = LicensingGetReceived;
            // The licensing answer is deserialized from the sending request, not from
            // restLogLicensingGet, so a later licensing request that replaces the field cannot
            // change which data this event carries.
            handler?.Invoke(this, new LicensingGetEventArgs(e) { ResponseData = ((LicensingGet)sender).DeserializeResponse() });
        }
        #endregion // LicensingGet
    }
}
