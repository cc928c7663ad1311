/*
 * Event data for a log-tip reply: wraps existing event args and adds a settable HttpWebResponse.
 */
using System.Net;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    internal class LogTipGetEventArgs : RestApiEventArgs
    {
        public LogTipGetEventArgs(RestApiEventArgs args)
            :
            base(args)
        {
        }

        public HttpWebResponse Response { get; set; }
    }
}
