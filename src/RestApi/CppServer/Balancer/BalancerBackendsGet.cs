/*
 * Builds a GET request for the balancer backends endpoint, with an empty query.
 * DeserializeResponse turns the reply body into a JsonResponse whose backends array holds one
 * JsonBackend per backend, with its id, type, address, byte counters and client count.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer
{
    internal class BalancerBackendsGet : RestApiRequestBase
    {
        public BalancerBackendsGet(ServerData serverData)
            : base(serverData, "/admin/balancer/backends", "", "GET")
        {
        }

        public JsonResponse DeserializeResponse()
        {
            // The base class parses the body. For the fields to fill, the JSON must be an object
            // with a backends array whose members match these field names.
            return DeserializeResponseAsJson<JsonResponse>();
        }

        #region Json response structs
#pragma warning disable

        public class JsonBackend
        {
            public long id;
            public string eid = string.Empty;
            public string type = string.Empty;
            public string address = string.Empty;
            public long bytes_received;
            public long bytes_sent;
            public long clients;
        }

        public class JsonResponse
        {
            public JsonBackend[] backends;
        }

#pragma warning restore
        #endregion Json response structs
    }
}
