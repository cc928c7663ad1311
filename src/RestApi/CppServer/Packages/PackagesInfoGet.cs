/*
 * Asks for one package's details with query id=<id>; for example, 7 gives id=7.
 * DeserializeResponse parses the reply into JsonResponse.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Packages
{
    /// <summary>
    /// GET /admin/packages/info: the details of one package, chosen by its id.
    /// </summary>
    internal class PackagesInfoGet : RestApiRequestBase
    {
        public PackagesInfoGet(ServerData serverData, int id) : base(serverData, "/admin/packages/info", "id=" + id, "GET")
        {
        }

        public JsonResponse DeserializeResponse()
        {
            return DeserializeResponseAsJson<JsonResponse>();
        }

        /// <summary>
        /// Numeric fields default to 0 and string fields to "" when their key is missing. size is a
        /// long, so it can hold values beyond the int range.
        /// </summary>
        public class JsonResponse
        {
            public int id;
            public string filename = string.Empty;
            public string description = string.Empty;
            public string version = string.Empty;
            public long size;
            public string last_modified = string.Empty;
            public int screens;
        }
    }
}
