/*
 * Defines the Configuration scope node, which has a question-mark image and a help topic. Its
 * constructor adds two children, an ini node and a properties node, and passes each one the same
 * server data. The node has no other behaviour.
 */
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Configuration.Ini;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Configuration.LogProperties;
using Microsoft.ManagementConsole;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Configuration
{
    /// <summary>
    /// This class does nothing but hold child nodes.
    /// </summary>
    internal sealed class ConfigurationScopeNode : ScopeNodeBase
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ConfigurationScopeNode(ServerData serverData) : base(serverData)
        {
            log.Trace();

            // load properties
            DisplayName = "Configuration";
            ImageId = (int)ImageType.QUESTIONMARK;
            HelpTopic = "legmc.chm::/concepts/con_lmc_nodeconfiguration.htm";

            // The ini node is added first and the properties node second.
            Children.Add(new IniScopeNode(ServerData));
            Children.Add(new PropertiesScopeNode(ServerData));
        }
    }
}
