/*
 * Requests GET /admin/packages and maps the JSON reply to an array of package entries, each with
 * an id, a file name and a description.
 */
using System.Web;
using Newtonsoft.Json;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Packages
{
    internal class PackagesGet : RestApiRequestBase
    {
        public class JsonResponse
        {
            /// <summary>
            /// The array stays null if the reply omits packages, so callers must check it before
            /// looping.
            /// </summary>
            public JsonPackage[] packages;
        }

        public class JsonPackage
        {
            /// <summary>
            /// The defaults give missing members an id of 0 and empty strings instead of null.
            /// </summary>
            public JsonPackage()
            {
                id = 0;
                filename = string.Empty;
                description = string.Empty;
            }

            public int id;
            public string filename;
            public string description;
        }

        public PackagesGet(ServerData serverData) : base(serverData, "/admin/packages", "", "GET")
        {
        }

        public JsonResponse DeserializeResponse()
        {
            return DeserializeResponseAsJson<JsonResponse>();
        }
    }
}
