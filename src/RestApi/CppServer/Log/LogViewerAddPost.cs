/*
 * Posts name and port as a query; for example, name "a b" with port 8080 gives name=a+b&port=8080.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log {
    internal class LogViewerAddPost : RestApiRequestBase {
        public LogViewerAddPost(ServerData serverData, string name, int port)
            : base(serverData, "/admin/log/viewer/add", string.Format("name={0}&port={1}", System.Web.HttpUtility.UrlEncode(name), port), "POST") { }
    }
}
