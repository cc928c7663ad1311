/*
 * Defines a GET request for the engine status endpoint with an empty query; it offers no typed
 * deserializer of its own.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Engine
{
    using Newtonsoft.Json;

    internal class EngineStatusGet : RestApiRequestBase
    {
        public EngineStatusGet(ServerData serverData)
            : base(serverData, "/admin/engine/status", "", "GET")
        {
        }
    }
}
