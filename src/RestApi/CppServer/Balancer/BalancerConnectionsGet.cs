namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer {
    /*
     * GET /admin/balancer/connections
     */
    internal class BalancerConnectionsGet : RestApiRequestBase {
        /// <summary>
        /// Initializes a new instance of the <see cref="BalancerConnectionsGet"/> class.
        /// </summary>
        /// <param name="serverData">The specified server.</param>
        public BalancerConnectionsGet( ServerData serverData )
            : base( serverData, "/admin/balancer/connections", "", "GET" ) {
            // No parameters
        }

        #region Json support
        /// <summary>
        /// Deserializes the response data from Json.
        /// </summary>
        /// <returns>The deserialized response.</returns>
        public JsonResponse DeserializeResponse() {
            // Field names below must match the server's JSON keys, such as remote_address and
            // bytes_received.
            return DeserializeResponseAsJson<JsonResponse>();
        }
        // ReSharper disable MemberHidesStaticFromOuterClass
        // ReSharper disable ClassNeverInstantiated.Local
        public class JsonConnection {
            public long id;
            /// <summary>
            /// Defaults to empty so a missing key leaves an empty string rather than null.
            /// </summary>
            public string remote_address = string.Empty;
            public string type = string.Empty;
            public long bytes_received;
            public long bytes_sent;
        }
        public class JsonResponse {
            /// <summary>
            /// Stays null if the response has no connections key.
            /// </summary>
            public JsonConnection[] connections;
        }
        // ReSharper restore ClassNeverInstantiated.Local
        // ReSharper restore MemberHidesStaticFromOuterClass
        #endregion
    }
}
