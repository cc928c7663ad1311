
/*
 * Event data that carries the deserialized PackagesGet reply together with the base request
 * outcome.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Packages
{
    internal class PackagesGetEventArgs : RestApiEventArgs
    {
        public PackagesGetEventArgs(RestApiEventArgs args) : base(args)
        {
        }

        public PackagesGet.JsonResponse ResponseData { get; set; }
    }
}
