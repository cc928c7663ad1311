/*
 * Event data for the troubleshoot request. Through ITextResponse it exposes the reply as raw text
 * instead of a deserialized object.
 */
using Welravo.JalreTec.ManagementConsole.RestApi;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    internal class LogTroubleshootGetEventArgs : RestApiEventArgs, ITextResponse
    {
        public LogTroubleshootGetEventArgs(RestApiEventArgs args) : base(args)
        {
        }

        public string ResponseData { get; set; }
    }
}
