/*
 * Extends an existing REST API event's arguments with a settable HttpWebResponse, copying
 * everything else from the given event.
 */
using System.Net;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Troubleshoot
{
    class SupportGetEventArgs : RestApiEventArgs {
        public SupportGetEventArgs(RestApiEventArgs args) : base(args) { }
        public HttpWebResponse Response { get; set; }
    }
}
