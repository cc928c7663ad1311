/*
 * Scope node for the load balancer's product information. Refresh sends an info request through
 * the node's own RestApiModel, with progress handled by the base handlers. The answer is re-raised
 * unchanged from this node as BalancerInfoGetReceived. The node offers one form view,
 * ProductInfoView on a PropertyViewControl, which is also the default.
 */
using System;
using System.Reflection;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.ProductInfo
{
    /// <summary>
    /// The load balancer's product information, shown by ProductInfoView.
    /// </summary>
    internal sealed class ProductInfoScopeNode : ScopeNodeBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private RestApiModel model;

        public event EventHandler<BalancerInfoGetEventArgs> BalancerInfoGetReceived;

        public ProductInfoScopeNode(ServerData serverData) : base(serverData, true)
        {
            log.Trace();
            model = new RestApiModel(serverData);

            DisplayName = "Product Info";
            ImageId = (int)ImageType.INFO;
            EnabledStandardVerbs = StandardVerbs.Refresh;

            model.BalancerInfoGetSending += OnRequestSending;
            model.BalancerInfoGetReceiving += OnRequestReceiving;
            model.BalancerInfoGetReceived += OnBalancerInfoGetReceived;

            ViewDescriptions.Add(new FormViewDescription
            {
                DisplayName = DisplayName,
                ViewType = typeof(ProductInfoView),
                ControlType = typeof(PropertyViewControl)
            });
            ViewDescriptions.DefaultIndex = 0;
        }

        public override void Refresh()
        {
            log.Trace();
            // Nothing is returned here; the data arrives later through OnBalancerInfoGetReceived.
            model.BalancerInfoGetRequest();
        }

        private void OnBalancerInfoGetReceived(object sender, BalancerInfoGetEventArgs e)
        {
            log.Trace();
            // The delegate is copied so the call uses the same handler list that was checked. With
            // no listeners, the answer is dropped.
            var handler = BalancerInfoGetReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
