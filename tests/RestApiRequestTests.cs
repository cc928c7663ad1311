/*
 * Tests the request base class through PathRequest, a GET for any path and query. Send attaches a
 * ResponseReceived handler, starts the asynchronous request and waits for the event. Status reads
 * the HTTP status from the event's WebException. The tests cover credentials, a 404 with its body
 * and server type, a refused connection, and a query changed after construction.
 */
using System.Net;
using System.Net.Sockets;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Xunit;

namespace Welravo.JalreTec.ManagementConsole.Tests
{
    /// <summary>
    /// The branches of RestApiRequestBase and RestApiEventArgs against the stand-in server.
    /// </summary>
    public class RestApiRequestTests
    {
        private class PathRequest : RestApiRequestBase
        {
            /// <summary>
            /// Passes the path and query straight to the base with the GET method.
            /// </summary>
            public PathRequest(ServerData serverData, string path, string query = "")
                : base(serverData, path, query, "GET")
            {
            }
        }

        private static RestApiEventArgs Send(RestApiRequestBase request)
        {
            RestApiEventArgs answer = null;
            request.ResponseReceived += (s, e) => answer = e;
            request.GetResponseAsync();
            Wait.Until(() => answer != null);
            return answer;
        }

        private static HttpStatusCode? Status(RestApiEventArgs e)
        {
            // A successful answer, or a WebException without an HTTP response such as a connect
            // failure, gives null.
            var response = e.HttpException == null ? null : e.HttpException.Response as HttpWebResponse;
            return response == null ? (HttpStatusCode?)null : response.StatusCode;
        }

        [Theory]
        [InlineData("", "", false)]
        [InlineData("admin", "wrong", false)]
        [InlineData("admin", "secret", true)]
        public void CredentialsAreSentAndA401KeepsItsStatus(string username, string password, bool ok)
        {
            using (var server = new StandInServer())
            {
                var serverData = server.NewServerData();
                serverData.Username = username;
                serverData.Password = password;

                var e = Send(new PathRequest(serverData, "/admin/engine/status"));

                // Empty and wrong credentials both end in a 401 that is not OK. Only the right
                // pair gives OK with no status.
                Assert.Equal(ok, e.IsOk);
                Assert.Equal(ok ? (HttpStatusCode?)null : HttpStatusCode.Unauthorized, Status(e));
            }
        }

        [Fact]
        public void NotFoundKeepsTheErrorBodyAndTheServerType()
        {
            // Started with the arguments engine and mobile. The failed answer still keeps the
            // error body and reports ServerType.Mobile, compared by reference.
            using (var server = new StandInServer("engine", "mobile"))
            {
                var e = Send(new PathRequest(server.NewServerData(), "/admin/nothing"));

                Assert.True(e.ExceptionOccured);
                Assert.Equal(HttpStatusCode.NotFound, Status(e));
                Assert.Equal("Not found: /admin/nothing", e.ExceptionBody);
                Assert.Same(ServerType.Mobile, e.ServerType);
            }
        }

        [Fact]
        public void RefusedConnectionRaisesOffline()
        {
            // Binding to port 0 gets a free port from the system. Stopping the listener right away
            // leaves a port that refuses connections.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            var serverData = new ServerData { Hostname = "127.0.0.1", Port = port };
            bool offline = false;
            serverData.Offline += (s, e) => offline = true;

            var answer = Send(new PathRequest(serverData, "/admin/engine/status"));

            Assert.Equal(WebExceptionStatus.ConnectFailure, answer.HttpException.Status);
            // Offline is waited for because it may be raised after the answer.
            Wait.Until(() => offline);
        }

        [Fact]
        public void QueryChangedBeforeSendingIsSent()
        {
            using (var server = new StandInServer())
            {
                var request = new PathRequest(server.NewServerData(), "/admin/sessions/info", "id=none");
                // Query is replaced after construction; an answer containing "S1001" shows the new
                // value was sent.
                request.Query = "id=S1001";
                string text = null;
                // The text is read inside the handler, while the response is at hand.
                request.ResponseReceived += (s, e) => text = request.GetResponseText();

                Assert.True(Send(request).IsOk);
                Assert.Contains("\"S1001\"", text);
            }
        }
    }
}
