namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Engine
{
  /// <summary>
  /// Empty-body PUT asking the engine to shut down gracefully.
  /// </summary>
  internal class EngineStopPut : RestApiRequestBase
  {
    /// <summary>
    /// Creates instance to call REST API to request control engine does a graceful shutdown
    /// </summary>
    /// <param name="serverData"></param>
    public EngineStopPut(ServerData serverData) : base(serverData, "/admin/engine/stop", "", "PUT")
    {
    }
  }

  /// <summary>
  /// Same shape as the stop request, differing only in the path.
  /// </summary>
  internal class EngineRestartPut : RestApiRequestBase
  {
    /// <summary>
    /// Creates instance to call REST API to request control engine does a restart
    /// </summary>
    /// <param name="serverData"></param>
    public EngineRestartPut(ServerData serverData) : base(serverData, "/admin/engine/restart", "", "PUT")
    {
    }
  }
}
