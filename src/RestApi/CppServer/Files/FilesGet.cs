/*
 * Requests a server file by GET, inserting the path unencoded into the URL; the event args hold
 * the raw HTTP response instead of parsed JSON.
 */
using System.Net;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Files {
    internal class FilesGet : RestApiRequestBase {
        public FilesGet(ServerData serverData, string filePath)
            : base(serverData, string.Format("/admin/files/{0}", filePath), "", "GET") {
        }
    }

    internal class FilesGetEventArgs : RestApiEventArgs {
        public FilesGetEventArgs(RestApiEventArgs args) : base(args) { }
        public HttpWebResponse Response { get; set; }
    }
}
