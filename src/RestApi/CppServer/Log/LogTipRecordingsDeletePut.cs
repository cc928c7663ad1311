/*
 * Sends PUT /admin/log/tip/recordings?delete=<path>, URL-encoding the path, so "a b/c" becomes
 * delete=a+b%2fc.
 */
using System.Web;
using Newtonsoft.Json;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    internal class LogTipRecordingsDeletePut : RestApiRequestBase
    {
        public LogTipRecordingsDeletePut(ServerData serverData, string path) : base(serverData, "/admin/log/tip/recordings", $"delete={HttpUtility.UrlEncode(path)}", "PUT")
        {
        }
    }
}
