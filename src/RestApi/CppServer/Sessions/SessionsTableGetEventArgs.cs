/*
 * Event arguments built from a base REST result, adding the deserialized sessions table for
 * handlers.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Sessions
{
    internal class SessionsTableGetEventArgs : RestApiEventArgs
    {
        public SessionsTableGet.JsonResponse ResponseData { get; set; }

        public SessionsTableGetEventArgs(RestApiEventArgs args)
            : base(args)
        {
        }
    }
}
