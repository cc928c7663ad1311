using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Levels;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor
{
    /// <summary>
    /// This class does nothing but hold child nodes: the live console and the monitor levels.
    /// </summary>
    internal sealed class MonitorScopeNode : ScopeNodeBase
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public MonitorScopeNode(ServerData serverData) : base(serverData)
        {
            log.Trace();
            DisplayName = "Monitor";
            ImageId = (int)ImageType.MONITOR;

            // Children share this node's ServerData, so they talk to the same server.
            Children.Add(new ConsoleScopeNode(ServerData));
            Children.Add(new LevelsScopeNode(ServerData));
        }
    }
}
