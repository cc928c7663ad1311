using System.Reflection;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Configuration;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Licensing;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Packages;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.TipRecordings;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server
{
    /// <summary>
    /// One saved server: an engine, or a load balancer (ServerScopeNode.Balancer.cs).
    /// </summary>
    internal sealed partial class ServerScopeNode : ScopeNodeBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ServerScopeNode(ServerData serverData) : base(serverData)
        {
            log.Trace();
            DisplayName = serverData.Name;
            ServerType = ServerType.Unknown;
            ImageId = ServerType.ImageId;
        }

        /// <summary>
        /// The server kind, from the Server header of its last answer.
        /// </summary>
        public ServerType ServerType { get; private set; }

        /// <summary>
        /// Adds the children of an engine: of a server node, or of a load balancer's backend.
        /// </summary>
        internal static void AddEngineChildren(ScopeNodeCollection children, ServerData serverData)
        {
            children.Add(new ConfigurationScopeNode(serverData));
            children.Add(new LicensingScopeNode(serverData));
            children.Add(new MonitorScopeNode(serverData));
            children.Add(new SessionsScopeNode(serverData));
            children.Add(new TipRecordingsScopeNode(serverData));
            children.Add(new PackagesScopeNode(serverData));
        }
    }
}
