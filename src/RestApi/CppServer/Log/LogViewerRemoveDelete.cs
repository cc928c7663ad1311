/*
 * Sends a DELETE that removes a log viewer entry, with its name URL-encoded in the query.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log {
    internal class LogViewerRemoveDelete : RestApiRequestBase {
        public LogViewerRemoveDelete(ServerData serverData, string name)
            : base(serverData, "/admin/log/viewer/remove", string.Format("name={0}", System.Web.HttpUtility.UrlEncode(name)), "DELETE") { }
    }
}
