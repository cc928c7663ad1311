/*
 * Carries the data of a finished REST call together with the parsed balancer backends reply, for
 * event handlers.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer
{
    internal class BalancerBackendsGetEventArgs : RestApiEventArgs
    {
        public BalancerBackendsGetEventArgs(RestApiEventArgs args) : base(args) { }

        public BalancerBackendsGet.JsonResponse ResponseData { get; set; }
    }
}
