using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Levels
{
    /// <summary>
    /// The control of a LevelsView: it sends its requests through View and gets the answers
    /// from it.
    /// </summary>
    internal interface ILevelsViewControl
    {
        LevelsView View { get; set; }
        void OnLogMonitorLevelGetReceived(object sender, LogMonitorLevelGetEventArgs e);
        void OnLogMonitorLevelPutReceived(object sender, RestApiEventArgs e);
        void OnLogLevelValuesGetReceived(object sender, LogLevelValuesGetEventArgs e);
    }
}
