namespace Welravo.JalreTec.ManagementConsole.RestApi
{
    /// <summary>
    /// Event data of a request whose answer is plain text.
    /// </summary>
    internal interface ITextResponse
    {
        string ResponseData { get; set; }
    }
}
