/*
 * Scope node for the engine's INI text. It sends its requests through its own RestApiModel:
 * LoadRequestInvoke sends a GET, and SaveRequestInvoke sends a PUT carrying the edited text. The
 * model's events are wired to the handlers of the text file base class, which handle the answers.
 */
using log4net;
using Microsoft.ManagementConsole;
using System.Reflection;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Engine;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Configuration.Ini
{
    /// <summary>
    /// Scope node for the engine's INI file; the loading and saving flow comes from the text file
    /// base class.
    /// </summary>
    internal sealed class IniScopeNode : TextFileScopeNodeBase<EngineIniGetEventArgs>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private RestApiModel model;

        public IniScopeNode(ServerData serverData)
            : base(serverData, "INI file")
        {
            log.Trace();
            // Each node creates its own model, so the events of that model reach only this node's
            // handlers.
            model = new RestApiModel(serverData);

            ImageId = (int)ImageType.PROPERTIES;
            EnabledStandardVerbs = StandardVerbs.Refresh;

            // GET and PUT share the sending and receiving handlers. Only the received handlers
            // differ, so that a load and a save answer are told apart.
            model.EngineIniGetSending += OnRequestSending;
            model.EngineIniGetReceiving += OnRequestReceiving;
            model.EngineIniPutSending += OnRequestSending;
            model.EngineIniPutReceiving += OnRequestReceiving;
            model.EngineIniGetReceived += OnLoadRequestReceived;
            model.EngineIniPutReceived += OnSaveRequestReceived;
        }

        public override void LoadRequestInvoke()
        {
            log.Trace();
            model.EngineIniGetRequest();
        }

        public override void SaveRequestInvoke(string value)
        {
            log.Trace();
            model.EngineIniPutRequest(value);
        }
    }
}
