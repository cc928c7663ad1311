namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer {
    /// <summary>
    /// Represents the event arguments for a completed request to get the balancer's connections.
    /// </summary>
    internal class BalancerConnectionsGetEventArgs : RestApiEventArgs {
        /// <summary>
        /// The response data.
        /// </summary>
        public BalancerConnectionsGet.JsonResponse ResponseData { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BalancerConnectionsGetEventArgs"/> class.
        /// </summary>
        /// <param name="args">The existing event args, to copy.</param>
        public BalancerConnectionsGetEventArgs( RestApiEventArgs args ) : base( args ) {
        }
    }
}
