/*
 * Event data for a session-info reply: wraps existing event args and adds the deserialized
 * JsonResponse as ResponseData.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Sessions
{
    internal class SessionsInfoGetEventArgs : RestApiEventArgs
    {
        public SessionsInfoGetEventArgs(RestApiEventArgs args)
            :
            base(args)
        {
        }

        public SessionsInfoGet.JsonResponse ResponseData { get; set; }
    }
}
