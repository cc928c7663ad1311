/*
 * Builds a GET request for the balancer info endpoint with an empty query and reads the JSON body
 * into the nested types below. The event args class carries that parsed result next to the base
 * request event data.
 */
using System;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer
{
    internal class BalancerInfoGet : RestApiRequestBase
    {
        public BalancerInfoGet(ServerData serverData) : base(serverData, "/admin/balancer/info", "", "GET") { }
        public JsonResponse DeserializeResponse() { return DeserializeResponseAsJson<JsonResponse>(); }

        public class JsonConfigEntry
        {
            public string name = String.Empty;
            public string value = String.Empty;
        }
        public class JsonThirpartyLib
        {
            public string name = String.Empty;
            public string version = String.Empty;
        }

        public class JsonResponse
        {
            public JsonConfigEntry[] configuration;
            public JsonThirpartyLib[] thirdpartylist;
            /// <summary>
            /// Reuses the log status response type from the Log namespace for the backend section.
            /// </summary>
            public Log.LogStatusGet.JsonResponse backend_info;
        }
    }

    internal class BalancerInfoGetEventArgs : RestApiEventArgs
    {
        public BalancerInfoGetEventArgs(RestApiEventArgs args) : base(args) { }
        public BalancerInfoGet.JsonResponse ResponseData { get; set; }
    }
}
