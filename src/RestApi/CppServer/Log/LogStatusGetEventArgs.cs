
/*
 * Event data that carries the deserialized LogStatusGet reply alongside the base request outcome
 * copied from args.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    internal class LogStatusGetEventArgs : RestApiEventArgs
    {
        public LogStatusGetEventArgs(RestApiEventArgs args) : base(args)
        {
        }

        public LogStatusGet.JsonResponse ResponseData { get; set; }
    }
}
