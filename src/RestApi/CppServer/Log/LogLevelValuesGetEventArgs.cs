/*
 * Event arguments built from a base REST result, adding the deserialized log-level array for
 * handlers.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    internal class LogLevelValuesGetEventArgs : RestApiEventArgs
    {
        public LogLevelValuesGet.ServerLogLevel[] ResponseData { get; set; }

        public LogLevelValuesGetEventArgs(RestApiEventArgs args)
            : base(args)
        {
        }
    }
}
