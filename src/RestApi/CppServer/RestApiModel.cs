using System;
using System.Reflection;
using log4net;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer
{
    internal sealed partial class RestApiModel
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The server every request of this model goes to.
        /// </summary>
        private readonly ServerData serverData;

        // The latest request of each kind; its Received handler reads the answer from sender.
        private Balancer.BalancerBackendsGet restBalancerBackendsGet;
        private Balancer.BalancerBackendGet restBalancerBackendGet;
        private Balancer.BalancerBackendsRestartPost restBalancerBackendsRestartPost;
        private Balancer.BalancerBackendsStopPost restBalancerBackendsStopPost;
        private Balancer.BalancerBackendsStartPost restBalancerBackendsStartPost;
        private Balancer.BalancerConnectionsGet restBalancerConnectionsGet;
        private Balancer.BalancerConnectionsStopPost restBalancerConnectionsStopPost;
        private Balancer.BalancerSessionsGet restBalancerSessionsGet;
        private Balancer.BalancerSessionsTableGet restBalancerSessionsTableGet;
        private Balancer.BalancerStatsGet restBalancerStatsGet;
        private Balancer.BalancerStatsResetPost restBalancerStatsResetPost;
        private Balancer.BalancerStatusGet restBalancerStatusGet;
        private Balancer.BalancerStopPost restBalancerStopPost;
        private Balancer.BalancerSupportGet restBalancerSupportGet;
        private Balancer.BalancerInfoGet restBalancerInfoGet;

        // Subscriptions to BalancerInfoGetReceiving and BalancerInfoGetReceived.
        private EventHandler balancerInfoGetReceiving;
        private EventHandler<Balancer.BalancerInfoGetEventArgs> balancerInfoGetReceived;

        public RestApiModel(ServerData serverData)
        {
            this.serverData = serverData;
        }

        #region Event(s)

        /// <summary>
        /// Subscriptions are stored in balancerInfoGetReceiving and passed on to each new request.
        /// </summary>
        public event EventHandler BalancerInfoGetReceiving
        {
            add { balancerInfoGetReceiving += value; }
            remove { balancerInfoGetReceiving -= value; }
        }

        public event EventHandler<Balancer.BalancerInfoGetEventArgs> BalancerInfoGetReceived
        {
            add { balancerInfoGetReceived += value; }
            remove { balancerInfoGetReceived -= value; }
        }

        #endregion Event(s)

        #region Request(s)

        #region Get Balancer Info Request

        /// <summary>
        /// Occurs when sends balancer information request
        /// </summary>
        public void BalancerInfoGetRequest()
        {
            log.Trace();

            if (BalancerInfoGetSending != null)
                BalancerInfoGetSending(this, EventArgs.Empty);

            // Each call replaces restBalancerInfoGet; the received handler deserializes from the
            // request object that answered.
            restBalancerInfoGet = new Balancer.BalancerInfoGet(serverData);
            // Handlers subscribed to BalancerInfoGetReceiving are copied in here, so only those
            // present at this call get the receiving signal for this request; later subscribers
            // wait for the next request.
            restBalancerInfoGet.ResponseReceiving += balancerInfoGetReceiving;
            restBalancerInfoGet.ResponseReceived += OnBalancerInfoGetResponseReceived;
            restBalancerInfoGet.GetResponseAsync();
        }

        /// <summary>
        /// Occurs when balancer information response is completely received
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">Balancer information response received event argument</param>
        private void OnBalancerInfoGetResponseReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();

            // DeserializeResponse runs only when someone listens to BalancerInfoGetReceived, so
            // without subscribers the response is never turned into data.
            if (balancerInfoGetReceived != null)
                balancerInfoGetReceived(this, new Balancer.BalancerInfoGetEventArgs(e) { ResponseData = ((Balancer.BalancerInfoGet)sender).DeserializeResponse() });
        }

        #endregion Get Balancer Info Request

        #endregion Request(s)
    }
}
