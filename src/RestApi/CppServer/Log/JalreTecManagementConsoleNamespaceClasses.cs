using System.Windows.Forms;
using System.Text;
using Microsoft.ManagementConsole;
using System.ComponentModel.Design;
using System.Xml.XPath;
using System.Net.NetworkInformation;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Troubleshoot;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;
using System.Security.Cryptography.X509Certificates;
using System.Management;
using System.Xml.Xsl;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log {
    //---CPP LOG PROPERTIES---
    class LogPropertiesPost : RestApiRequestBase {
        /// <summary>
        /// Posts the log properties as plain UTF-8 text; the query "save=1" is sent with every
        /// request.
        /// </summary>
        public LogPropertiesPost(ServerData serverData)
            : base(serverData, "/admin/log/properties", "save=1", "POST") {
            var request = Request;
            // Request may be null, in which case the content headers are skipped.
            if (request != null) {
                request.ContentType = "text/plain;charset=utf-8";
                request.Headers.Add("Content-Encoding", "utf-8");
            }
        }
    }
}

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer {
    class BalancerConnectionsStopPost : RestApiRequestBase {
        /// <summary>
        /// The connection id is sent as a decimal query value, for example id=42.
        /// </summary>
        public BalancerConnectionsStopPost(ServerData serverData, long id)
            : base(serverData,
                "/admin/balancer/connections/stop",
                "id=" + id,
                "POST") {
        }
    }

    /// <summary>
    /// Fetches a single backend by id; the response wraps it in a "backend" field that reuses the
    /// list request's backend type.
    /// </summary>
    class BalancerBackendGet : RestApiRequestBase {
        public class JsonResponse {
            public BalancerBackendsGet.JsonBackend backend;
        }

        public BalancerBackendGet(ServerData serverData, string id)
            : base(serverData,
                "/admin/balancer/backends", "id=" + id,
                "GET") {
        }

        public JsonResponse DeserializeResponse() {
            return DeserializeResponseAsJson<JsonResponse>();
        }
    }

    class BalancerBackendGetEventArgs : RestApiEventArgs {
        public BalancerBackendGetEventArgs(RestApiEventArgs args) : base(args) { }
        public BalancerBackendGet.JsonResponse ResponseData { get; set; }
    }
}
