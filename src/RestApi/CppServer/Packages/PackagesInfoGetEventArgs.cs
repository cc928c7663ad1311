/*
 * Carries the parsed packages info response together with the base request event data.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Packages {
    internal class PackagesInfoGetEventArgs : RestApiEventArgs {
        public PackagesInfoGetEventArgs(RestApiEventArgs args) : base(args) { }
        public PackagesInfoGet.JsonResponse ResponseData { get; set; }
    }
}
