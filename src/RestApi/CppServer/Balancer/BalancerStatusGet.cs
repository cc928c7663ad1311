/*
 * Sends a GET to the balancer status path through the shared request base and parses the JSON
 * reply into a JsonResponse with hardware concurrency, I/O notification mode, host, user and OS.
 * BalancerStatusGetEventArgs carries that parsed reply along with the copied base event arguments.
 */
using Newtonsoft.Json;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer
{
    internal class BalancerStatusGet : RestApiRequestBase
    {
        public BalancerStatusGet(ServerData serverData) : base(serverData, "/admin/balancer/status", "", "GET")
        {
        }

        public JsonResponse DeserializeResponse()
        {
            return DeserializeResponseAsJson<JsonResponse>();
        }

        public class JsonResponse
        {
            public int hardware_concurrency;
            /// <summary>
            /// String fields start empty, so a reply that leaves one out gives an empty value
            /// rather than null.
            /// </summary>
            public string io_event_notification = string.Empty;
            public string hostname = string.Empty;
            public string username = string.Empty;
            public string os = string.Empty;
        }        
    }

    internal class BalancerStatusGetEventArgs : RestApiEventArgs
    {
        public BalancerStatusGetEventArgs(RestApiEventArgs args): base(args) {}

        public BalancerStatusGet.JsonResponse ResponseData {get; set; }
    }
}
