using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.ScopeNodes;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.Root;

namespace Welravo.JalreTec.ManagementConsole
{
    /// <summary>
    /// The snap-in the console creates: its root lists the saved servers, which are saved in and
    /// loaded from the console file.
    /// </summary>
    [SnapInSettings("{6B3C8E52-2D1F-4C7A-9E64-0F6A3B1D7C45}",
        DisplayName = "JalreTec Management Console",
        Description = "Manages JalreTec engines and load balancers")]
    public class LegaSnapIn : SnapIn
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly RootScopeNode rootNode;

        public LegaSnapIn()
        {
            log.Trace();
            // CustomData's static methods use the JSON settings its constructor makes.
            new CustomData(new List<ServerData>());

            // The art is missing: blank placeholders stand for the images.
            for (int i = 0; i < (int)ImageType.Count; i++)
            {
                SmallImages.Add(new Bitmap(16, 16));
                LargeImages.Add(new Bitmap(32, 32));
            }

            rootNode = new RootScopeNode();
            RootNode = rootNode;
        }

        protected override void OnLoadCustomData(AsyncStatus status, byte[] persistenceData)
        {
            log.Trace();
            rootNode.SetServerList(CustomData.FromByteArray(persistenceData));
            IsModified = false;
        }

        protected override void OnShutdown(AsyncStatus status)
        {
            log.Trace();
            foreach (var child in rootNode.Children)
            {
                var node = child as ScopeNodeBase;
                if (node != null)
                {
                    node.Shutdown();
                }
            }
        }

        protected override byte[] OnSaveCustomData(SyncStatus status)
        {
            log.Trace();
            IsModified = false;
            return CustomData.ToByteArray(rootNode.ServerList);
        }
    }
}
