using log4net;
using System.Net;
using System.Web;
using System.Xml.XPath;
using ComponentModel = System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Troubleshoot
{
    //---SUPPORT GET---
    class SupportGetEventArgs : RestApiEventArgs {
        /// <summary>
        /// Carries the raw HTTP response so the caller can read the body itself.
        /// </summary>
        public SupportGetEventArgs(RestApiEventArgs args) : base(args) { }
        public HttpWebResponse Response { get; set; }
    }
}
