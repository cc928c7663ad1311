namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Troubleshoot
{
    /// <summary>
    /// GET /admin/support/meta: the name and size of the support data file.
    /// </summary>
    internal class SupportMetaGet : RestApiRequestBase
    {
        public SupportMetaGet(ServerData serverData) : base(serverData, "/admin/support/meta", "", "GET")
        {
        }

        public JsonResponse DeserializeResponse()
        {
            return DeserializeResponseAsJson<JsonResponse>();
        }

        public class JsonResponse
        {
            public string filename = string.Empty;
            public long size;
        }
    }
}
