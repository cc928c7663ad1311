/*
 * Sends balancer REST requests for the model and turns each reply into a model event. Each request
 * method raises its Sending event, builds a new request object from the shared serverData,
 * attaches the matching Receiving and response handlers, and starts the request without awaiting
 * it. The response handler then raises the Received event, for most GET kinds with the
 * deserialized reply attached. Each per-kind field holds only the newest request object, so
 * overlapping requests each report through their own object. Receiving subscribers must be added
 * before the request method is called, because only the delegate present at that moment is
 * attached.
 */
using System;
using log4net;
using Newtonsoft.Json;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer
{
    /// <summary>
    ///   The REST model.
    /// </summary>
    internal sealed partial class RestApiModel
    {
        #region BalancerSessionsGet
        /// <summary>
        /// Raised from OnBalancerSessionsGetResponseReceived with the deserialized sessions reply
        /// in ResponseData, after a request started by BalancerSessionsGetRequest reports its
        /// response.
        /// </summary>
        public event EventHandler<BalancerSessionsGetEventArgs> BalancerSessionsGetReceived;

        /// <summary>
        /// Returns nothing. The outcome reaches callers only through BalancerSessionsGetReceived,
        /// because GetResponseAsync is called here without being awaited.
        /// </summary>
        public void BalancerSessionsGetRequest()
        {
            log.Trace();

            // Sending is raised before the request object is built, so listeners are told even if
            // construction then throws.
            EventHandler handler = BalancerSessionsGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            // Replaces any earlier request in the field. The earlier object keeps its own
            // subscriptions and can still report its reply.
            restBalancerSessionsGet = new BalancerSessionsGet(serverData);
            // Adds the delegate that BalancerSessionsGetReceiving holds right now, not the event
            // itself. Handlers subscribed later are not forwarded to this request, and with no
            // subscribers nothing is attached.
            restBalancerSessionsGet.ResponseReceiving += BalancerSessionsGetReceiving;
            restBalancerSessionsGet.ResponseReceived += OnBalancerSessionsGetResponseReceived;
            // Both handlers are attached before the request starts, so a fast reply cannot arrive
            // with nobody listening.
            restBalancerSessionsGet.GetResponseAsync();
        }

        void OnBalancerSessionsGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<BalancerSessionsGetEventArgs> handler = BalancerSessionsGetReceived;
            // The response is read from sender, not from the field, which holds the newest
            // request of this kind.
            handler?.Invoke(this, new BalancerSessionsGetEventArgs(e) { ResponseData = ((BalancerSessionsGet)sender).DeserializeResponse() });
        }
        #endregion // BalancerSessionsGet

        #region BalancerSessionsTableGet
        public event EventHandler BalancerSessionsTableGetSending;
        public event EventHandler BalancerSessionsTableGetReceiving;
        public event EventHandler<BalancerSessionsTableGetEventArgs> BalancerSessionsTableGetReceived;

        /// <summary>
        /// Follows the same steps as BalancerSessionsGetRequest: raise Sending, build a new
        /// request, attach handlers, then start it.
        /// </summary>
        public void BalancerSessionsTableGetRequest()
        {
            log.Trace();

            EventHandler handler = BalancerSessionsTableGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            restBalancerSessionsTableGet = new BalancerSessionsTableGet(serverData);
            restBalancerSessionsTableGet.ResponseReceiving += BalancerSessionsTableGetReceiving;
            restBalancerSessionsTableGet.ResponseReceived += OnBalancerSessionsTableGetResponseReceived;
            restBalancerSessionsTableGet.GetResponseAsync();
        }

        void OnBalancerSessionsTableGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<BalancerSessionsTableGetEventArgs> handler = BalancerSessionsTableGetReceived;
            // The cast of sender holds because this handler is attached only to
            // BalancerSessionsTableGet objects, in BalancerSessionsTableGetRequest.
            handler?.Invoke(this, new BalancerSessionsTableGetEventArgs(e) { ResponseData = ((BalancerSessionsTableGet)sender).DeserializeResponse() });
        }
        #endregion // BalancerSessionsTableGet

        #region BalancerStatsGet
        public event EventHandler BalancerStatsGetSending;
        public event EventHandler BalancerStatsGetReceiving;
        public event EventHandler<BalancerStatsGetEventArgs> BalancerStatsGetReceived;

        public void BalancerStatsGetRequest()
        {
            log.Trace();

            EventHandler handler = BalancerStatsGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            // A new BalancerStatsGet is built for every call. Each object is attached to the
            // handlers once, so one reply raises BalancerStatsGetReceived once.
            restBalancerStatsGet = new BalancerStatsGet(serverData);
            restBalancerStatsGet.ResponseReceiving += BalancerStatsGetReceiving;
            restBalancerStatsGet.ResponseReceived += OnBalancerStatsGetResponseReceived;
            restBalancerStatsGet.GetResponseAsync();
        }

        void OnBalancerStatsGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<BalancerStatsGetEventArgs> handler = BalancerStatsGetReceived;
            // DeserializeResponse runs on the request that sent the reply. Its result goes into
            // ResponseData together with the status held in e.
            handler?.Invoke(this, new BalancerStatsGetEventArgs(e) { ResponseData = ((BalancerStatsGet)sender).DeserializeResponse() });
        }
        #endregion // BalancerStatsGet

        #region BalancerStatsResetPost
        public event EventHandler BalancerStatsResetPostSending;
        public event EventHandler BalancerStatsResetPostReceiving;
        public event EventHandler<RestApiEventArgs> BalancerStatsResetPostReceived;

        /// <summary>
        /// No request body or reply data is passed on from here. Callers learn the outcome from the
        /// plain RestApiEventArgs raised by BalancerStatsResetPostReceived.
        /// </summary>
        public void BalancerStatsResetPostRequest(long id)
        {
            log.Trace();

            EventHandler handler = BalancerStatsResetPostSending;
            handler?.Invoke(this, EventArgs.Empty);

            restBalancerStatsResetPost = new BalancerStatsResetPost(serverData);
            restBalancerStatsResetPost.ResponseReceiving += BalancerStatsResetPostReceiving;
            restBalancerStatsResetPost.ResponseReceived += OnBalancerStatsResetPostResponseReceived;
            restBalancerStatsResetPost.GetResponseAsync();
        }

        void OnBalancerStatsResetPostResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<RestApiEventArgs> handler = BalancerStatsResetPostReceived;
            // Passes the request's event args on unchanged, since this POST has no reply payload
            // to deserialize.
            handler?.Invoke(this, e);
        }
        #endregion // BalancerStatsResetPost

        #region BalancerStatusGet
        public event EventHandler BalancerStatusGetSending;
        public event EventHandler BalancerStatusGetReceiving;
        public event EventHandler<BalancerStatusGetEventArgs> BalancerStatusGetReceived;

        public void BalancerStatusGetRequest()
        {
            log.Trace();

            EventHandler handler = BalancerStatusGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            // As with the other kinds, the newest BalancerStatusGet replaces the field. A reply to
            // an older one is still read through sender in OnBalancerStatusGetResponseReceived.
            restBalancerStatusGet = new BalancerStatusGet(serverData);
            restBalancerStatusGet.ResponseReceiving += BalancerStatusGetReceiving;
            restBalancerStatusGet.ResponseReceived += OnBalancerStatusGetResponseReceived;
            restBalancerStatusGet.GetResponseAsync();
        }

        void OnBalancerStatusGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<BalancerStatusGetEventArgs> handler = BalancerStatusGetReceived;
            handler?.Invoke(this, new BalancerStatusGetEventArgs(e) { ResponseData = ((BalancerStatusGet)sender).DeserializeResponse() });
        }
        #endregion // BalancerStatusGet

        #region BalancerStopPost
        public event EventHandler BalancerStopPostSending;
        public event EventHandler BalancerStopPostReceiving;
        public event EventHandler<RestApiEventArgs> BalancerStopPostReceived;

        /// <summary>
        /// Uses the same send and receive sequence as the other kinds. Like the reset request, it
        /// reports only the generic RestApiEventArgs.
        /// </summary>
        public void BalancerStopPostRequest()
        {
            log.Trace();

            EventHandler handler = BalancerStopPostSending;
            handler?.Invoke(this, EventArgs.Empty);

            restBalancerStopPost = new BalancerStopPost(serverData);
            restBalancerStopPost.ResponseReceiving += BalancerStopPostReceiving;
            restBalancerStopPost.ResponseReceived += OnBalancerStopPostResponseReceived;
            restBalancerStopPost.GetResponseAsync();
        }

        void OnBalancerStopPostResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<RestApiEventArgs> handler = BalancerStopPostReceived;
            // Forwards e as received. Subscribers inspect it for the outcome of the stop request.
            handler?.Invoke(this, e);
        }
        #endregion // BalancerStopPost

        #region BalancerSupportGet
        public event EventHandler BalancerSupportGetSending;
        public event EventHandler BalancerSupportGetReceiving;
        public event EventHandler<BalancerSupportGetEventArgs> BalancerSupportGetReceived;

        public void BalancerSupportGetRequest()
        {
            log.Trace();

            EventHandler handler = BalancerSupportGetSending;
            handler?.Invoke(this, EventArgs.Empty);

            restBalancerSupportGet = new BalancerSupportGet(serverData);
            restBalancerSupportGet.ResponseReceiving += BalancerSupportGetReceiving;
            restBalancerSupportGet.ResponseReceived += OnBalancerSupportGetResponseReceived;
            // 600 seconds is ten minutes. It is set before GetResponseAsync so that it applies to
            // this request.
            restBalancerSupportGet.TimeoutInSeconds = 600; // Give a bit more time for this request
            restBalancerSupportGet.GetResponseAsync();
        }

        void OnBalancerSupportGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            EventHandler<BalancerSupportGetEventArgs> handler = BalancerSupportGetReceived;
            // Takes the Response property as the request object holds it, without calling
            // DeserializeResponse as the other GET handlers do.
            handler?.Invoke(this, new BalancerSupportGetEventArgs(e) { Response = ((BalancerSupportGet)sender).Response });
        }
        #endregion // BalancerSupportGet

        #region BalancerInfoGet
        public event EventHandler BalancerInfoGetSending;
        #endregion // BalancerInfoGet
    }
}
