namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    /// <summary>
    /// Pairs the data of a completed REST call with the parsed array of tip recording file entries.
    /// </summary>
    internal class LogTipRecordingsListGetEventArgs : RestApiEventArgs
    {
        public LogTipRecordingsListGetEventArgs(RestApiEventArgs args) : base(args) { }

        public LogTipRecordingsListGet.JsonResponse[] ResponseData { get; set; }
    }
}
