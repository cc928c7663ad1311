/*
 * Defines a GET request to /admin/sessions/table; the reply is read as a table of column names
 * plus rows, each row an array of strings.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Sessions
{
    internal class SessionsTableGet : RestApiRequestBase
    {
        public class JsonResponse
        {
            public string[] columns;

            public string[][] rows;
        }

        public SessionsTableGet(ServerData serverData)
            : base(serverData, "/admin/sessions/table", "", "GET")
        {
        }

        public JsonResponse DeserializeResponse()
        {
            return DeserializeResponseAsJson<JsonResponse>();
        }
    }
}
