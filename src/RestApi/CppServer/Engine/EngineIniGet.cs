namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Engine
{
    /// <summary>
    /// GET request that reads the engine INI content, the text EngineIniPut writes.
    /// </summary>
    internal class EngineIniGet : RestApiRequestBase
    {
        public EngineIniGet(ServerData serverData) : base(serverData, "/admin/engine/ini", "", "GET")
        {
        }
    }
}
