namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Troubleshoot
{
    /// <summary>
    /// GET /admin/support: the support data file itself, read from the raw response.
    /// </summary>
    internal class SupportGet : RestApiRequestBase
    {
        public SupportGet(ServerData serverData) : base(serverData, "/admin/support", "", "GET")
        {
        }
    }
}
