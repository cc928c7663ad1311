/*
 * Requests the balancer's statistics with an empty query. DeserializeResponse parses the reply
 * into JsonResponse, and BalancerStatsGetEventArgs passes that result to handlers once
 * ResponseData is set.
 */
namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer
{
    /// <summary>
    /// GET /admin/balancer/stats: the balancer's statistics.
    /// </summary>
    internal class BalancerStatsGet : RestApiRequestBase
    {
        public BalancerStatsGet(ServerData serverData) : base(serverData, "/admin/balancer/stats", "", "GET") { }
        public JsonResponse DeserializeResponse() { return DeserializeResponseAsJson<JsonResponse>(); }

        /// <summary>
        /// All six counters are long, so large byte totals fit without overflow. A key missing from
        /// the reply leaves its field at 0.
        /// </summary>
        public class JsonResponse
        {
            public long connections_total;
            public long connections_current;
            public long bytes_received;
            public long bytes_sent;
            public long requests;
            public long uptime;
        }
    }

    internal class BalancerStatsGetEventArgs : RestApiEventArgs
    {
        public BalancerStatsGetEventArgs(RestApiEventArgs args) : base(args) { }
        public BalancerStatsGet.JsonResponse ResponseData { get; set; }
    }
}
