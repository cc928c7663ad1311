/*
 * Tests the ini and properties text nodes and the licensing nodes against a StandInServer. Each
 * test drives its nodes through SnapInHost as the console would and polls with Wait.Until until
 * each asynchronous answer has arrived. ShowText opens a node's text view and waits for both loads
 * that this starts. SaveAndLoadAgain edits the text, saves it twice, then reads it back through a
 * fresh node. Rows turns a list view into a name-to-value map, and PackagesTests uses it too.
 * Tests that need a server create one inside a using block.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Licensing;
using Welravo.JalreTec.ManagementConsole.ScopeNodes;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Configuration.Ini;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Configuration.LogProperties;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Licensing;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Licensing.License;
using Xunit;

namespace Welravo.JalreTec.ManagementConsole.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Shows the node's view and expands the node, as the console does on selecting it: two
        /// loads at once.
        /// </summary>
        private static TextViewControl ShowText<T>(TextFileScopeNodeBase<T> node, string loaded) where T : RestApiEventArgs, ITextResponse
        {
            // Counted because showing the view and expanding the node each start a load; waiting
            // for both means neither is still under way when the caller reads or edits the text.
            int loads = 0;
            node.LoadRequestReceived += (s, e) => loads++;
            var text = (TextViewControl)((FormView)SnapInHost.ShowView(node)).Control;
            SnapInHost.Expand(node);
            // Both conditions are needed: the count can reach two before the view holds the text,
            // and the text can appear after only the first load.
            Wait.Until(() => loads == 2 && text.TextContent.Contains(loaded));
            return text;
        }

        private static void Invoke(ScopeNode node, string action)
        {
            // Single throws when no action, or more than one, has that display name, so a renamed
            // action fails the test here.
            SnapInHost.InvokeAction(node, node.ActionsPaneItems.Cast<Microsoft.ManagementConsole.Action>().Single(a => a.DisplayName == action));
        }

        internal static System.Collections.Generic.Dictionary<string, string> Rows(Microsoft.ManagementConsole.View view)
        {
            // Takes the ListView to be the first child control and every item to have a second
            // column. The first column becomes the key and the second the value, and duplicate
            // first-column texts make ToDictionary throw.
            var list = (ListView)((FormView)view).Control.Controls[0];
            return list.Items.Cast<ListViewItem>().ToDictionary(i => i.Text, i => i.SubItems[1].Text);
        }

        [Theory]
        [InlineData("ini")]
        [InlineData("properties")]
        public void EditedTextIsSavedAndServedAfterwards(string kind)
        {
            using (var server = new StandInServer())
            {
                if (kind == "ini")
                {
                    // A factory is passed rather than a node so SaveAndLoadAgain can build a
                    // second, independent node for the reload. The string is text the loaded file
                    // must contain before the test goes on.
                    SaveAndLoadAgain(() => new IniScopeNode(server.NewServerData()), "[Server]");
                }
                else
                {
                    SaveAndLoadAgain(() => new PropertiesScopeNode(server.NewServerData()), "log4cplus.rootLogger");
                }
            }
        }

        private static void SaveAndLoadAgain<T>(System.Func<TextFileScopeNodeBase<T>> newNode, string loaded) where T : RestApiEventArgs, ITextResponse
        {
            var node = newNode();
            var text = ShowText(node, loaded);
            // The appended marker line is what the reload looks for. Modified is set explicitly
            // alongside the edit, and the final asserts check that saving cleared it.
            text.TextContent = text.TextContent + "\r\n# edited in the test\r\n";
            text.Modified = true;
            RestApiEventArgs saved = null;
            // Attached after ShowText, so only save answers reach this handler.
            node.SaveRequestReceived += (s, e) => saved = e;
            // Saved twice: an answer left open would keep one of the two connections to the server.
            for (int i = 0; i < 2; i++)
            {
                // Reset each round so the wait sees this save's answer and not the previous
                // round's.
                saved = null;
                Invoke(node, "Save");
                Wait.Until(() => saved != null);
                Assert.True(saved.IsOk);
            }

            Assert.False(text.Modified);
            // A fresh node loads the file again. Matching the edited view's text, marker included,
            // shows the server stored exactly what was saved.
            Assert.Equal(text.TextContent, ShowText(newNode(), "edited in the test").TextContent);
        }

        [Fact]
        public void EmptyLoadLeavesTheTextAsItWas()
        {
            using (var server = new StandInServer())
            {
                var node = new IniScopeNode(server.NewServerData());
                var text = ShowText(node, "[Server]");
                string before = text.TextContent;
                bool saved = false;
                string loaded = null;
                node.SaveRequestReceived += (s, e) => saved = e.IsOk;
                node.LoadRequestReceived += (s, e) => loaded = e.ResponseData;
                // Saves an empty file directly, without going through the view.
                node.SaveRequestInvoke("");
                Wait.Until(() => saved);
                // Refresh starts a new load. The handler stores the ResponseData, and the wait
                // ends because an empty file gives the empty string, not null.
                SnapInHost.Refresh(node);
                Wait.Until(() => loaded != null);

                Assert.Equal("", loaded);
                // A load that returns nothing leaves the view's earlier text in place.
                Assert.Equal(before, text.TextContent);
            }
        }

        [Fact]
        public void FailedSaveIsReported()
        {
            using (var server = new StandInServer())
            {
                var serverData = server.NewServerData();
                // A wrong password makes the server reject the save, so the answer is not OK and
                // carries an exception.
                serverData.Password = "wrong";
                var node = new PropertiesScopeNode(serverData);
                RestApiEventArgs saved = null;
                node.SaveRequestReceived += (s, e) => saved = e;
                node.SaveRequestInvoke("log4cplus.rootLogger=OFF");
                Wait.Until(() => saved != null);

                Assert.False(saved.IsOk);
                Assert.True(saved.ExceptionOccured);
            }
        }

        [Fact]
        public void RevertWithoutEditsDoesNothing()
        {
            using (var server = new StandInServer())
            {
                var node = new IniScopeNode(server.NewServerData());
                var text = ShowText(node, "[Server]");
                string before = text.TextContent;
                bool saved = false, loaded = false;
                // A second node on the same server writes different content, so any reload by the
                // first node would visibly change its text.
                var other = new IniScopeNode(server.NewServerData());
                other.SaveRequestReceived += (s, e) => saved = e.IsOk;
                other.SaveRequestInvoke("[Changed]");
                Wait.Until(() => saved);
                // Attached after ShowText, so the loads started by showing the node are not
                // counted.
                node.LoadRequestReceived += (s, e) => loaded = true;
                Invoke(node, "Revert");
                // The expected outcome is that nothing happens, so there is no event to wait for;
                // the test pumps for a fixed second instead.
                var end = System.DateTime.Now.AddSeconds(1);
                Wait.Until(() => System.DateTime.Now > end);

                // With Modified still false, Revert neither reloads nor replaces the text.
                Assert.False(loaded);
                Assert.Equal(before, text.TextContent);
            }
        }

        [Fact]
        public void LicenceFilesAreNodesWithTheirPropertiesAndTheClientCountsShow()
        {
            using (var server = new StandInServer())
            {
                var node = new LicensingScopeNode(server.NewServerData());
                SnapInHost.Expand(node);
                // Expanding requests the licence list; two licence files are expected as children.
                Wait.Until(() => node.Children.Count == 2);
                // The licensing node's own view shows the client counts as rows.
                var counts = SnapInHost.ShowView(node);
                Wait.Until(() => Rows(counts).Count > 0);
                // A child's view lists the properties of its licence file.
                var licence = SnapInHost.ShowView(node.Children[0]);

                // Only the active licence's title gets the leading asterisk and the trailing
                // [active].
                Assert.Equal(new[] { "* JalreTec GUI Engine (jalretec_prod.lic) [active]", "JalreTec GUI Engine (jalretec_dev.lic)" },
                    node.Children.Cast<ScopeNode>().Select(n => n.DisplayName));
                Assert.Equal("118", Rows(counts)["client concurrent total"]);
                Assert.Equal("57", Rows(counts)["server connect concurrent total"]);
                Assert.Equal("Northwind Logistics", Rows(licence)["company"]);
                Assert.Equal("2030-12-31", Rows(licence)["expiration date"]);
            }
        }

        [Theory]
        [InlineData("licences/prod.lic", true, "* Engine (prod.lic) [active]")]
        [InlineData("bad\0name.lic", false, "Engine")]
        public void LicenceTitleNamesProductAndFile(string fileName, bool active, string title)
        {
            // No server is needed, because the title comes from the JSON fields alone. With
            // filename licences/prod.lic and active true, only prod.lic appears, in parentheses,
            // with both active marks. A name containing a NUL character gives the bare product
            // name.
            var node = new LicenseInfoScopeNode(new ServerData(), new LicensingGet.JsonLicense { product = "Engine", filename = fileName, active = active });

            Assert.Equal(title, node.DisplayName);
        }
    }
}
