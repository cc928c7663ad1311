using System;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Levels
{
    // SKELETON: to be filled.
    internal sealed class LevelsScopeNode : ScopeNodeBase
    {
        public event EventHandler<LogMonitorLevelGetEventArgs> LogMonitorLevelGetReceived;
        public event EventHandler<RestApiEventArgs> LogMonitorLevelPutReceived;
        public event EventHandler<LogLevelValuesGetEventArgs> LogLevelValuesGetReceived;

        public LevelsScopeNode(ServerData serverData) : base(serverData)
        {
            DisplayName = "Levels";
        }

        public void LogMonitorLevelGetRequest()
        {
        }

        public void LogMonitorLevelPutRequest(string name, string level)
        {
        }
    }
}
