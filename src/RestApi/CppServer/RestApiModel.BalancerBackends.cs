using System;

using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;
using Newtonsoft.Json;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer
{
    internal sealed partial class RestApiModel
    {
        #region BalancerBackendsGet event handling
        /// <summary>
        /// Each request method raises its Sending event first; an event with no subscriber is
        /// skipped.
        /// </summary>
        public event EventHandler BalancerBackendsGetSending;
        /// <summary>
        /// This event is attached straight to the request object's ResponseReceiving, so its
        /// handlers receive that request object as sender, not this model.
        /// </summary>
        public event EventHandler BalancerBackendsGetReceiving;
        /// <summary>
        /// Raised with the deserialized back-end list in ResponseData alongside the original
        /// response arguments.
        /// </summary>
        public event EventHandler<BalancerBackendsGetEventArgs> BalancerBackendsGetReceived;
        #endregion BalancerBackendsGet event handling

        /// <summary>
        /// GET /balancer/backends 
        /// </summary>
        public void BalancerBackendsGetRequest()
        {
            // Sending is raised before the request object exists, so a handler can update the
            // console before any network work begins.
            log.Trace();

            // We're sending
            BalancerBackendsGetSending?.Invoke(this, EventArgs.Empty);

            // Call our queries
            restBalancerBackendsGet = new BalancerBackendsGet(serverData);
            // A new request object is created and wired on every call; handlers added here stay
            // with that object only and do not pile up on earlier requests.
            restBalancerBackendsGet.ResponseReceiving += BalancerBackendsGetReceiving;
            restBalancerBackendsGet.ResponseReceived += (s, e) => OnBalancerBackendsGetResponseReceived(s, e);
            // The call returns straight away and the reply comes back through ResponseReceived,
            // possibly on another thread, so subscribers that touch Windows Forms controls must
            // marshal to the UI thread.
            restBalancerBackendsGet.GetResponseAsync();
        }

        /// <summary>
        /// The body is read from sender, so when a second request starts before the first one
        /// answers, each reply deserializes its own request's response.
        /// </summary>
        private void OnBalancerBackendsGetResponseReceived(object sender, RestApiEventArgs e)
        {
            // The Received event is raised after deserialization, so an exception from
            // DeserializeResponse stops the event from reaching subscribers.
            log.Trace();

            // Notify our client we have received confirmation of their request
            BalancerBackendsGetReceived?.Invoke(this, new BalancerBackendsGetEventArgs(e) { ResponseData = ((BalancerBackendsGet)sender).DeserializeResponse() });
        }

        #region BalancerBackendGet event handling
        public event EventHandler BalancerBackendGetSending;
        /// <summary>
        /// As with the list request, Receiving handlers get the single-back-end request object as
        /// sender.
        /// </summary>
        public event EventHandler BalancerBackendGetReceiving;
        public event EventHandler<BalancerBackendGetEventArgs> BalancerBackendGetReceived;
        #endregion BalancerBackendGet event handling

        /// <summary>
        /// GET /balancer/backends/{id} 
        /// </summary>
        public void BalancerBackendGetRequest(string id)
        {
            log.Trace();

            // We're sending
            BalancerBackendGetSending?.Invoke(this, EventArgs.Empty);

            // Call our queries
            restBalancerBackendGet = new BalancerBackendGet(serverData, id);
            // The id is passed to the request unchanged as a string; it is not checked for null or
            // empty input here.
            restBalancerBackendGet.ResponseReceiving += BalancerBackendGetReceiving;
            restBalancerBackendGet.ResponseReceived += (s, e) => OnBalancerBackendGetResponseReceived(s, e);
            restBalancerBackendGet.GetResponseAsync();
        }

        private void OnBalancerBackendGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            // Notify our client we have received confirmation of their request
            BalancerBackendGetReceived?.Invoke(this, new BalancerBackendGetEventArgs(e) { ResponseData = ((BalancerBackendGet)sender).DeserializeResponse() });
        }

        #region BalancerBackendsRestartPost event handling
        public event EventHandler BalancerBackendsRestartPostSending;
        public event EventHandler BalancerBackendsRestartPostReceiving;
        /// <summary>
        /// The POST replies carry no body, so subscribers get the raw RestApiEventArgs without
        /// deserialized data.
        /// </summary>
        public event EventHandler<RestApiEventArgs> BalancerBackendsRestartPostReceived;
        #endregion BalancerBackendsRestartPost event handling

        /// <summary>
        /// POST /balancer/backends/restart/{id} 
        /// </summary>
        public void BalancerBackendsRestartPostRequest(long id)
        {
            // Restart, stop and connection-stop take a numeric id, while start below takes a name
            // string.
            log.Trace();

            // We're sending
            BalancerBackendsRestartPostSending?.Invoke(this, EventArgs.Empty);

            // Call our queries
            restBalancerBackendsRestartPost = new BalancerBackendsRestartPost(serverData, id);
            restBalancerBackendsRestartPost.ResponseReceiving += BalancerBackendsRestartPostReceiving;
            restBalancerBackendsRestartPost.ResponseReceived += (s, e) => OnBalancerBackendsRestartPostResponseReceived(s, e);
            restBalancerBackendsRestartPost.GetResponseAsync();
        }

        private void OnBalancerBackendsRestartPostResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            // Notify our client we have received confirmation of their request
            BalancerBackendsRestartPostReceived?.Invoke(this, e);
        }

        #region BalancerBackendsStopPost event handling
        public event EventHandler BalancerBackendsStopPostSending;
        public event EventHandler BalancerBackendsStopPostReceiving;
        public event EventHandler<RestApiEventArgs> BalancerBackendsStopPostReceived;
        #endregion BalancerBackendsStopPost event handling

        /// <summary>
        /// POST /balancer/backends/stop/{id} 
        /// </summary>
        public void BalancerBackendsStopPostRequest(long id)
        {
            log.Trace();

            // We're sending
            BalancerBackendsStopPostSending?.Invoke(this, EventArgs.Empty);

            // Call our queries
            restBalancerBackendsStopPost = new BalancerBackendsStopPost(serverData, id);
            restBalancerBackendsStopPost.ResponseReceiving += BalancerBackendsStopPostReceiving;
            restBalancerBackendsStopPost.ResponseReceived += (s, e) => OnBalancerBackendsStopPostResponseReceived(s, e);
            restBalancerBackendsStopPost.GetResponseAsync();
        }

        private void OnBalancerBackendsStopPostResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            // Notify our client we have received confirmation of their request
            BalancerBackendsStopPostReceived?.Invoke(this, e);
        }

        #region BalancerBackendsStartPost event handling
        public event EventHandler BalancerBackendsStartPostSending;
        public event EventHandler BalancerBackendsStartPostReceiving;
        public event EventHandler<RestApiEventArgs> BalancerBackendsStartPostReceived;
        #endregion BalancerBackendsStartPost event handling

        /// <summary>
        /// POST /balancer/backends/start/{id} 
        /// </summary>
        public void BalancerBackendsStartPostRequest(string name)
        {
            log.Trace();

            // We're sending
            BalancerBackendsStartPostSending?.Invoke(this, EventArgs.Empty);

            // Call our queries
            restBalancerBackendsStartPost = new BalancerBackendsStartPost(serverData, name);
            restBalancerBackendsStartPost.ResponseReceiving += BalancerBackendsStartPostReceiving;
            restBalancerBackendsStartPost.ResponseReceived += (s, e) => OnBalancerBackendsStartPostResponseReceived(s, e);
            restBalancerBackendsStartPost.GetResponseAsync();
        }

        private void OnBalancerBackendsStartPostResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            // Notify our client we have received confirmation of their request
            BalancerBackendsStartPostReceived?.Invoke(this, e);
        }

        #region BalancerConnectionsGet event handling
        public event EventHandler BalancerConnectionsGetSending;
        public event EventHandler BalancerConnectionsGetReceiving;
        /// <summary>
        /// Its ResponseData holds the deserialized connection list, read from the request that
        /// answered.
        /// </summary>
        public event EventHandler<BalancerConnectionsGetEventArgs> BalancerConnectionsGetReceived;
        #endregion BalancerConnectionsGet event handling

        /// <summary>
        /// GET /balancer/connections 
        /// </summary>
        public void BalancerConnectionsGetRequest()
        {
            log.Trace();

            // We're sending
            BalancerConnectionsGetSending?.Invoke(this, EventArgs.Empty);

            // Call our queries
            restBalancerConnectionsGet = new BalancerConnectionsGet(serverData);
            restBalancerConnectionsGet.ResponseReceiving += BalancerConnectionsGetReceiving;
            restBalancerConnectionsGet.ResponseReceived += (s, e) => OnBalancerConnectionsGetResponseReceived(s, e);
            restBalancerConnectionsGet.GetResponseAsync();
        }

        /// <summary>
        /// Like the back-end list reply, this reads the request that answered, so overlapping
        /// connection requests each get their own list.
        /// </summary>
        private void OnBalancerConnectionsGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            // Notify our client we have received confirmation of their request
            BalancerConnectionsGetReceived?.Invoke(this, new BalancerConnectionsGetEventArgs(e) { ResponseData = ((BalancerConnectionsGet)sender).DeserializeResponse() });
        }

        #region BalancerConnectionsStopPost event handling
        public event EventHandler BalancerConnectionsStopPostSending;
        public event EventHandler BalancerConnectionsStopPostReceiving;
        public event EventHandler<RestApiEventArgs> BalancerConnectionsStopPostReceived;
        #endregion BalancerConnectionsStopPost event handling

        /// <summary>
        /// POST /balancer/connections/stop/{id} 
        /// </summary>
        public void BalancerConnectionsStopPostRequest(long id)
        {
            log.Trace();

            // We're sending
            BalancerConnectionsStopPostSending?.Invoke(this, EventArgs.Empty);

            // Call our queries
            restBalancerConnectionsStopPost = new BalancerConnectionsStopPost(serverData, id);
            restBalancerConnectionsStopPost.ResponseReceiving += BalancerConnectionsStopPostReceiving;
            restBalancerConnectionsStopPost.ResponseReceived += (s, e) => OnBalancerConnectionsStopPostResponseReceived(s, e);
            restBalancerConnectionsStopPost.GetResponseAsync();
        }

        private void OnBalancerConnectionsStopPostResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            // Notify our client we have received confirmation of their request
            BalancerConnectionsStopPostReceived?.Invoke(this, e);
        }

        #region BalancerSessionsGet event handling
        public event EventHandler BalancerSessionsGetSending;
        public event EventHandler BalancerSessionsGetReceiving;
        #endregion BalancerSessionsGet event handling
    }
}
