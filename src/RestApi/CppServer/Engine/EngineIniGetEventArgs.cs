namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Engine
{
    /// <summary>
    /// Carries the engine INI text to event handlers.
    /// </summary>
    internal class EngineIniGetEventArgs : RestApiEventArgs, ITextResponse
    {
        public EngineIniGetEventArgs(RestApiEventArgs args) : base(args)
        {
        }

        /// <summary>
        /// The INI text as the server sent it.
        /// </summary>
        public string ResponseData { get; set; }
    }
}
