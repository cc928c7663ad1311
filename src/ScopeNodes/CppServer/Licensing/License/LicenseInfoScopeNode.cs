/*
 * Builds one license node for the snap-in tree from a licensing JSON entry and keeps that entry on
 * the node. The display name combines the product with the license file name, falls back to the
 * product alone when the file name cannot be parsed, and marks an active license. A single
 * property form view is registered as the node's default view.
 */
using log4net;
using static Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Licensing.LicensingGet;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;
using System;
using System.Reflection;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Licensing.License {

    /// <summary>
    /// Represents a single license in the hierarchy of nodes in the snap-in.
    /// </summary>
    internal sealed class LicenseInfoScopeNode : ScopeNodeBase {

        /// <summary>
        /// Logging support.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public LicenseInfoScopeNode( ServerData serverData, JsonLicense jsonLicense ) : base( serverData, true ) {
            log.Trace();
            ImageId = (int)ImageType.LICENSE;
            JsonLicenseData = jsonLicense;
            HelpTopic = "legmc.chm::/concepts/con_lmc_nodelicensing.htm";
            try {
                // For example, product X with file C:\lic\a.lic gives "X (a.lic)"; an
                // ArgumentException from GetFileName drops the file part.
                DisplayName = jsonLicense.product + " (" + System.IO.Path.GetFileName( jsonLicense.filename ) + ")";
            } catch( ArgumentException e ) {
                log.Error( "System.IO.Path.GetFileName: ArgumentException: " + e.Message );
                DisplayName = jsonLicense.product;
            }
            // This runs after the fallback, so both name forms get the marker, e.g. "* X (a.lic)
            // [active]".
            if( jsonLicense.active ) {
                DisplayName = "* " + DisplayName + " [active]";
            }

            var propertiesView = new Microsoft.ManagementConsole.FormViewDescription {
                DisplayName = DisplayName,
                ViewType = typeof( LicenseInfoView ),
                ControlType = typeof( PropertyViewControl )
            };


            ViewDescriptions.Add( propertiesView );
            ViewDescriptions.DefaultIndex = 0;
        }

        public JsonLicense JsonLicenseData { get; private set; }
    }
}
