using System;
using System.Windows;
using System.Xml.Serialization;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    //
    // A class to execute a 'GET /admin/log/tip/status' request
    //
    class LogTipStatusGet : RestApiRequestBase
    {
        //
        // Constructor
        //
        public LogTipStatusGet(ServerData serverData)
            : base(serverData, "/admin/log/tip/status", "", "GET")
        {
        }

        //
        // Deserialise the response.
        //
        public JsonResponse DeserializeResponse()
        {
            // The response body is parsed as JSON into JsonResponse, so the field names below must
            // match the server's JSON keys.
            return DeserializeResponseAsJson<JsonResponse>();
        }

        //
        // Serialised json session
        //
        public class JsonSession
        {
            public bool recording;

            /// <summary>
            /// Defaults to empty rather than null when the key is absent from the response.
            /// </summary>
            public string id = string.Empty;
        }

        //
        // Serialised json response
        //
        public class JsonResponse
        {
            /// <summary>
            /// Stays null if the response has no sessions key, so callers must check before
            /// iterating.
            /// </summary>
            public JsonSession[] sessions;

            /// <summary>
            /// Defaults to empty rather than null when the key is absent from the response.
            /// </summary>
            public string mode = string.Empty;
        }
    }

    //
    // EventArgs class for LogTipStatusGet responses
    //
    class LogTipStatusGetEventArgs : RestApiEventArgs
    {
        public LogTipStatusGetEventArgs(RestApiEventArgs args) : base(args)
        {
        }

        //
        // Get and set the data for the response
        //
        public LogTipStatusGet.JsonResponse ResponseData { get; set; }
    }
}
