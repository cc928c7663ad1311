/*
 * A scope node that shows the server's jalretec.properties text and writes it back over REST. It
 * owns its own RestApiModel and routes the sending and receiving events of both the get and the
 * post to shared base handlers. Each request's completion goes to a separate handler, one for
 * loading and one for saving. LoadRequestInvoke and SaveRequestInvoke only start the requests;
 * their results arrive later through those events.
 */
using log4net;
using Microsoft.ManagementConsole;
using System.Reflection;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Configuration.LogProperties
{
    internal sealed class PropertiesScopeNode : TextFileScopeNodeBase<LogPropertiesGetEventArgs>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private RestApiModel model;

        public PropertiesScopeNode(ServerData serverData)
            : base(serverData, "jalretec.properties")
        {
            log.Trace();
            model = new RestApiModel(serverData);

            ImageId = (int)ImageType.PROPERTIES;
            EnabledStandardVerbs = StandardVerbs.Refresh;

            // Get and post share the same sending and receiving handlers, so the base class treats
            // both requests alike until they complete; only the completion handlers differ.
            model.LogPropertiesGetSending += OnRequestSending;
            model.LogPropertiesGetReceiving += OnRequestReceiving;
            model.LogPropertiesPostSending += OnRequestSending;
            model.LogPropertiesPostReceiving += OnRequestReceiving;
            model.LogPropertiesGetReceived += OnLoadRequestReceived;
            model.LogPropertiesPostReceived += OnSaveRequestReceived;
        }

        public override void LoadRequestInvoke()
        {
            log.Trace();
            model.LogPropertiesGetRequest();
        }

        public override void SaveRequestInvoke(string value)
        {
            log.Trace();
            // The whole edited text is passed as the body of the post.
            model.LogPropertiesPostRequest(value);
        }
    }
}
