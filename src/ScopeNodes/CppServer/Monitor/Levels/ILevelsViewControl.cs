using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Levels
{
    // SKELETON: to be filled.
    internal interface ILevelsViewControl
    {
        LevelsView View { get; set; }
        void OnLogMonitorLevelGetReceived(object sender, LogMonitorLevelGetEventArgs e);
        void OnLogMonitorLevelPutReceived(object sender, RestApiEventArgs e);
        void OnLogLevelValuesGetReceived(object sender, LogLevelValuesGetEventArgs e);
    }
}
