/*
 * Event data for the sessions XML request, holding the reply as an undeserialized string.
 */
using System.Runtime.CompilerServices;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Sessions
{
    internal class SessionsXmlGetEventArgs : RestApiEventArgs
    {
        public SessionsXmlGetEventArgs(RestApiEventArgs args) : base(args)
        {
        }

        public string ResponseData { get; set; }
    }
}
