/*
 * Renders a serialized screen document into a WinForms web browser. The XML is deserialized into a
 * header, its first screen is converted to a screen model, and that model is turned into HTML and
 * written into a newly opened browser document. The string overload only wraps its input in a
 * reader.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using LegacySnapIn.Wrq.Profiles8;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session.MoaxViewer
{
    public static class MoaxToHtml
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static void MoaxToWebbrowser(TextReader reader, WebBrowser webBrowser)
        {
            XmlSerializer xs = new XmlSerializer(typeof(header));

            // Any failure is logged by its message only and is not rethrown, including unreadable
            // XML and an empty screen array.
            try
            {
                header input = (header)xs.Deserialize(reader);
                screen moaxScreen = input.screen[0];
                ScreenModel screenModel = MoaxToScreen.ToScreen(moaxScreen);

                // Assigning DocumentText first makes the control load a document, so Document can
                // then be reopened and written.
                webBrowser.DocumentText = "0";
                webBrowser.Document.OpenNew(true);
                webBrowser.Document.Write(ScreenToHtmlAdapter.ToHtml(screenModel));
                webBrowser.Refresh();
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Moax parse exception: {0}", ex.Message);
            }
        }

        public static void MoaxStringToWebbrowser(String moaxString, WebBrowser webBrowser)
        {
            StringReader reader = new StringReader(moaxString);
            MoaxToWebbrowser(reader, webBrowser);
        }
    }
}
