/*
 * Posts to /admin/log/properties with save=1, and marks the request body as UTF-8 plain text.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log {
    class LogPropertiesPost : RestApiRequestBase {
        public LogPropertiesPost(ServerData serverData)
            : base(serverData, "/admin/log/properties", "save=1", "POST") {
            var request = Request;
            // When no request object exists, the headers are skipped and the constructor still
            // completes.
            if (request != null) {
                request.ContentType = "text/plain;charset=utf-8";
                request.Headers.Add("Content-Encoding", "utf-8");
            }
        }
    }
}
