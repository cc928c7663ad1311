namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Stats
{
  /// <summary>
  /// Sends a PUT with an empty body; the path alone tells the server to clear its statistics.
  /// </summary>
  internal class StatsResetPut : RestApiRequestBase
  {
    /// <summary>
    /// Creates instance to call REST API to reset statistics
    /// </summary>
    /// <param name="serverData"></param>
    public StatsResetPut(ServerData serverData) : base(serverData, "/admin/stats/reset", "", "PUT")
    {
    }
  }
}
