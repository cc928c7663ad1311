/*
 * Describes a GET request to /admin/log/tip/get, passing the session id as an id= parameter.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    internal class LogTipGet : RestApiRequestBase
    {
        public LogTipGet(ServerData serverData, string sessionId)
            : base(serverData, "/admin/log/tip/get", "id=" + sessionId, "GET")
        {
        }
    }
}
