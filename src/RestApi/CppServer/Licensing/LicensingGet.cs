/*
 * Requests licensing data with the query select=all and parses the reply into one JsonResponse.
 * The client_count part holds the current and total counts of clients and server connections. The
 * license_files array holds one JsonLicense per license file. The field names match the JSON keys,
 * because the deserializer maps members by name; a renamed field would stay at its default.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Licensing
{
    using Newtonsoft.Json;

    internal class LicensingGet : RestApiRequestBase
    {
        public LicensingGet(ServerData serverData)
            : base(serverData, "/admin/licensing", "select=all", "GET")
        {
        }

        public JsonResponse DeserializeResponse()
        {
            return DeserializeResponseAsJson<JsonResponse>();
        }

        #region Json response structs
#pragma warning disable

        public class JsonLicense
        {
            public bool active;
            public bool developer_license;
            public int client_max_concurrent;
            public int client_max_total;
            public int server_connect_max_concurrent;
            public int server_connect_max_total;
            public string company = string.Empty;
            public string contact_email = string.Empty;
            public string contact_full_name = string.Empty;
            /// <summary>
            /// The expiration and warning dates stay as strings and are not parsed here, so callers
            /// must handle whatever format the server sends.
            /// </summary>
            public string expiration_date = string.Empty;
            public string filename = string.Empty;
            public string installation_key = string.Empty;
            public string license_comment = string.Empty;
            public string license_type = string.Empty;
            public string machine_description = string.Empty;
            public string product = string.Empty;
            public string warning_date = string.Empty;
        }

        public class JsonClientCount
        {
            public int client_concurrent_now;
            public int client_concurrent_total;
            public int server_connect_concurrent_now;
            public int server_connect_concurrent_total;
        }

        public class JsonResponse
        {
            public JsonClientCount client_count;
            public JsonLicense[] license_files;
        }

#pragma warning restore
        #endregion Json response structs
    }
}
