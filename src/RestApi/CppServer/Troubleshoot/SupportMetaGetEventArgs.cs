using Newtonsoft.Json;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Troubleshoot
{
    /// <summary>
    /// Provides data for the SupportMetaGet response received events.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    internal class SupportMetaGetEventArgs : RestApiEventArgs
    {
        /// <summary>
        /// Provides default ctor to initialize the base class.
        /// </summary>
        /// <param name="args">Url parameters.</param>
        public SupportMetaGetEventArgs(RestApiEventArgs args) : base(args)
        {
        }

        /// <summary>
        /// Gets or sets the deserialized response data.
        /// </summary>
        public SupportMetaGet.JsonResponse ResponseData { get; set; }
    }
}
