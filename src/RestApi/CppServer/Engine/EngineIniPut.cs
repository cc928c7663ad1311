/*
 * Builds a PUT to the engine ini path and, when the base has created a request, marks its body as
 * UTF-8 plain text in both the content type and a Content-Encoding header.
 */
using Newtonsoft.Json;
using System.Text;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Engine
{
    internal class EngineIniPut : RestApiRequestBase
    {
        public EngineIniPut(ServerData serverData) : base(serverData, "/admin/engine/ini", "", "PUT")
        {
            var request = this.Request;
            if (request != null)
            {
                request.ContentType = "text/plain;charset=utf-8";
                request.Headers.Add("Content-Encoding", "utf-8");
            }
        }
    }
}
