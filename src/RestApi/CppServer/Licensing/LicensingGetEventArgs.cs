/*
 * Pairs the data of a completed REST call with the parsed licensing reply, for event handlers.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Licensing
{
    internal class LicensingGetEventArgs : RestApiEventArgs
    {
        public LicensingGetEventArgs(RestApiEventArgs args) : base(args) { }

        public LicensingGet.JsonResponse ResponseData { get; set; }
    }
}
