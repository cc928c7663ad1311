using System;
using System.Net;

namespace Welravo.JalreTec.ManagementConsole.RestApi
{
    /// <summary>
    /// The outcome of one REST request; the request specific event args copy it and add their data.
    /// </summary>
    internal class RestApiEventArgs : EventArgs
    {
        public RestApiEventArgs(RestApiEventArgs args)
        {
            IsOk = args.IsOk;
            HttpException = args.HttpException;
            ExceptionBody = args.ExceptionBody;
            ServerType = args.ServerType;
        }

        internal RestApiEventArgs(RestApiRequestBase request)
        {
            HttpException = request.ResponseException;
            ExceptionBody = request.ExceptionBody;
            IsOk = HttpException == null && request.Response != null;
            var response = request.Response ?? (HttpException == null ? null : HttpException.Response as HttpWebResponse);
            string server = response == null ? null : response.Headers["Server"];
            ServerType = server == null ? ServerType.Unknown : ServerType.FromServerString(server);
        }

        /// <summary>
        /// The server answered with a success status.
        /// </summary>
        public bool IsOk { get; private set; }

        public bool ExceptionOccured
        {
            get { return HttpException != null; }
        }

        public WebException HttpException { get; private set; }

        /// <summary>
        /// The error text the server sent with a failure status, or null.
        /// </summary>
        public string ExceptionBody { get; private set; }

        /// <summary>
        /// The server kind named by the response's Server header.
        /// </summary>
        public ServerType ServerType { get; private set; }
    }
}
