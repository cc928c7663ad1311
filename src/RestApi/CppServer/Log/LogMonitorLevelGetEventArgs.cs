/*
 * Pairs the data of a completed REST call with the parsed array of monitor log level entries.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    internal class LogMonitorLevelGetEventArgs : RestApiEventArgs
    {
        public LogMonitorLevelGetEventArgs(RestApiEventArgs args) : base(args) { }

        public LogMonitorLevelGet.JsonResponse[] ResponseData { get; set; }
    }
}
