/*
 * Sends a PUT that sets a named logger's monitor level through the query string.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log {
    internal class LogMonitorLevelPut : RestApiRequestBase {
        public LogMonitorLevelPut(ServerData serverData, string name, string level)
            : base(serverData, "/admin/log/monitor/level", string.Format("name={0}", name), "PUT") {
            // For name root with level default, the query stays just name=root.
            if(name != "root" || level != "default") {
                Query += "&level=" + level;
            }
        }
    }
}
