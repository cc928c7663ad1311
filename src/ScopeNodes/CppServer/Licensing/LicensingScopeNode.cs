/*
 * Asks for the server's licensing data when Refresh is called. On each answer it builds its child
 * LicenseInfoScopeNodes again, but only if the licence list differs from the one last shown. It
 * then passes the same event args on to LicensingGetReceived, where LicensingView takes the client
 * counts from them.
 */
using System;
using System.Reflection;
using log4net;
using Microsoft.ManagementConsole;
using Newtonsoft.Json;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Licensing;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Licensing.License;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Licensing
{
    /// <summary>
    /// Holds one LicenseInfoScopeNode per licence file of the server; its view shows the client
    /// counts.
    /// </summary>
    internal sealed class LicensingScopeNode : ScopeNodeBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private RestApiModel model;
        /// <summary>
        /// The JSON of the last license_files list that children were built from. It is null until
        /// the first good answer, so that answer always builds the children, even when the list is
        /// empty.
        /// </summary>
        private string shownLicenses;

        public event EventHandler<LicensingGetEventArgs> LicensingGetReceived;

        public LicensingScopeNode(ServerData serverData) : base(serverData)
        {
            log.Trace();
            model = new RestApiModel(serverData);

            DisplayName = "Licensing";
            ImageId = (int)ImageType.LICENSE;
            HelpTopic = "legmc.chm::/concepts/con_lmc_nodelicensing.htm";
            EnabledStandardVerbs = StandardVerbs.Refresh;

            // Sending and receiving go to the base class handlers. Only the received event has a
            // handler of this node.
            model.LicensingGetSending += OnRequestSending;
            model.LicensingGetReceiving += OnRequestReceiving;
            model.LicensingGetReceived += OnLicensingGetReceived;

            // The control type must be PropertyViewControl, because LicensingView casts its
            // Control to it.
            ViewDescriptions.Add(new FormViewDescription
            {
                DisplayName = DisplayName,
                ViewType = typeof(LicensingView),
                ControlType = typeof(PropertyViewControl)
            });
            ViewDescriptions.DefaultIndex = 0;
        }

        public override void Refresh()
        {
            log.Trace();
            model.LicensingGetRequest();
        }

        private void OnLicensingGetReceived(object sender, LicensingGetEventArgs e)
        {
            log.Trace();

            // On failure or missing data the children stay as they were. The args are still passed
            // on below.
            if (e.ExceptionOccured)
            {
                log.ErrorFormat("LicensingGet HttpException: {0}", e.HttpException.Message);
            }
            else if (e.ResponseData == null || e.ResponseData.license_files == null)
            {
                log.Error("LicensingGet ResponseData: field 'license_files' is null");
            }
            else
            {
                // A licence node cannot change its data: the nodes are built again only when the
                // list changed, so that an unchanged list keeps its nodes (and their views).
                string licenses = JsonConvert.SerializeObject(e.ResponseData.license_files);
                // The string compare is exact. For example, the same files with the same field
                // values give the same JSON, and all nodes are kept. One changed field makes every
                // node be rebuilt.
                if (licenses != shownLicenses)
                {
                    shownLicenses = licenses;
                    Children.Clear();
                    foreach (var license in e.ResponseData.license_files)
                    {
                        Children.Add(new LicenseInfoScopeNode(ServerData, license));
                    }
                }
            }

            // This is raised on failures too, so that a subscribed view can report the error
            // itself.
            var handler = LicensingGetReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
