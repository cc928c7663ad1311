/*
 * Carries the result of a completed balancer support request by copying the base event args and
 * adding the raw HTTP response.
 */
using System.Net;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer {

    internal class BalancerSupportGetEventArgs : RestApiEventArgs {

        /// <summary>
        /// The response.
        /// </summary>
        public HttpWebResponse Response { get; set; }

        public BalancerSupportGetEventArgs( RestApiEventArgs args ) : base( args ) {
        }
    }
}
