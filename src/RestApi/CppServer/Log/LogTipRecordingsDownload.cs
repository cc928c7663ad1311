/*
 * Downloads a tip recording by GET, with the URL-encoded path as the download query value; the
 * event args carry the raw HTTP response for reading the file.
 */
using System.Net;
using System.Web;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log {
    internal class LogTipRecordingsDownloadGet : RestApiRequestBase {
        public LogTipRecordingsDownloadGet(ServerData serverData, string path)
            : base(serverData, "/admin/log/tip/recordings", string.Format("download={0}", HttpUtility.UrlEncode(path)), "GET") { }
    }

    internal class LogTipRecordingsDownloadGetEventArgs : RestApiEventArgs {
        public LogTipRecordingsDownloadGetEventArgs(RestApiEventArgs args) : base(args) { }
        public HttpWebResponse Response { get; set; }
    }
}
