using System;

namespace Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log
{
    //
    // A class to execute a 'GET /admin/log/properties' request
    //
    class LogPropertiesGet : RestApiRequestBase
    {
        //
        // Constructor
        //
        public LogPropertiesGet(ServerData serverData)
            : base(serverData, "/admin/log/properties", "", "GET")
        {
        }
    }

    //
    // EventArgs class for LogPropertiesGet responses
    //
    class LogPropertiesGetEventArgs : RestApiEventArgs, ITextResponse
    {
        /// <summary>
        /// Copies the shared request results from args; ResponseData is set afterwards and holds
        /// the raw text instead of parsed JSON.
        /// </summary>
        public LogPropertiesGetEventArgs(RestApiEventArgs args)
            : base(args)
        {
        }

        //
        // Get and set the text responce from the server
        //
        public string ResponseData { get; set; }
    }
}
