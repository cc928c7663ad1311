
/*
 * Builds a plain GET request to /admin/log/troubleshoot, with no query string and no typed
 * response.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    internal class LogTroubleshootGet : RestApiRequestBase
    {
        public LogTroubleshootGet(ServerData serverData) : base(serverData, "/admin/log/troubleshoot", "", "GET")
        {
        }
    }
}
