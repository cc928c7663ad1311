using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using LegacySnapIn.Wrq.Profiles8;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session.MoaxViewer;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.TipRecordings;
using Xunit;

namespace Welravo.JalreTec.ManagementConsole.Tests
{
    public class SessionsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the process started here belongs to one
        /// test; it stays null for tests that only parse XML.
        /// </summary>
        private StandInServer server;

        // Each test that talks to the server starts its own, so that what one changes the others don't see.
        // As in the console, answers come back on this (the UI) thread, which Wait pumps.
        private ServerData NewServerData()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // Reuses the process if this test already started one, so several ServerData objects
            // in one test reach the same port.
            server = server ?? new StandInServer();
            return server.NewServerData();
        }

        public void Dispose()
        {
            // Null when the test never asked for server data, so no process needs stopping.
            if (server != null)
            {
                server.Dispose();
            }
        }

        private static string[] Texts(System.Collections.IEnumerable items)
        {
            // ListView items give their first-column text; anything else, such as the strings in
            // SubItemDisplayNames, gives its ToString.
            return items.Cast<object>().Select(o => o is ListViewItem ? ((ListViewItem)o).Text : o.ToString()).ToArray();
        }

        private static ScreenModel Screen(string xml)
        {
            // The root element deserializes into the type named header, and only its first screen
            // is converted.
            var header = (header)new XmlSerializer(typeof(header)).Deserialize(new StringReader(xml));
            return header.screen[0].ToScreen();
        }

        // A 10x2 screen with the given fields, the cursor at (cursorX, 1) and one emulator information row.
        private static string ScreenXml(string fields, int cursorX = 9)
        {
            // The emulator row is a 10x1 area holding a two-character field at its origin; the
            // wrapping test shows ScreenModel placing it below the two screen rows.
            return "<header xmlns=\"http://www.dortevex.com/schemas/jalretec/screendefinition\"><screen name=\"T\">"
                + "<size cx=\"10\" cy=\"2\"/><default_color foreground=\"green\" background=\"black\"/><field>" + fields + "</field>"
                + "<emulator_information><field><area><position x=\"0\" y=\"0\"/><size cx=\"10\" cy=\"1\"/></area>"
                + "<field value=\"MW\"><area><position x=\"0\" y=\"0\"/><size cx=\"2\" cy=\"1\"/></area></field></field></emulator_information>"
                + "<cursor><position x=\"" + cursorX + "\" y=\"1\"/></cursor></screen></header>";
        }

        private static string Field(string value, int x, int y, int cx, string attributes = "")
        {
            // Value and attributes are pasted in without escaping, so callers pass already-escaped
            // text such as &lt; and extra attributes as raw XML.
            return "<field value=\"" + value + "\" " + attributes + "><area><position x=\"" + x + "\" y=\"" + y
                + "\"/><size cx=\"" + cx + "\" cy=\"1\"/></area></field>";
        }

        [Fact]
        public void SessionsListShowsTheTableAndRecordingStateAndFollowsTheServer()
        {
            var node = new SessionsScopeNode(NewServerData());
            var view = (MmcListView)SnapInHost.ShowView(node);
            var gone = new SessionScopeNode(node.ServerData, "S9999");
            // A session the server does not report is added before the refresh, and the wait below
            // for exactly three children shows the refresh removed it.
            node.Children.Add(gone);

            SnapInHost.Refresh(node);
            Wait.Until(() => node.Children.Count == 3 && node.Children.Cast<SessionScopeNode>().All(s => s.Recording != null));
            var first = (SessionScopeNode)node.Children[0];
            // Overwrites the first node's values, so the second refresh must replace them in
            // place; Assert.Same below checks that the node object itself survived.
            first.Update(new[] { "S1001", "stale" });
            SnapInHost.Refresh(node);
            Wait.Until(() => first.SubItemDisplayNames.Cast<string>().First() == "ALICE");

            // Eight column titles against seven subitems: the ID column shows the node's
            // DisplayName and the rest come from SubItemDisplayNames.
            Assert.Equal(new[] { "ID", "User", "Client IP", "Device", "Package", "Screen", "Start time", "TIP recording" },
                Enumerable.Range(0, view.Columns.Count).Select(i => view.Columns[i].Title));
            Assert.Equal(new[] { "S1001", "S1002", "S1003" }, node.Children.Cast<ScopeNode>().Select(s => s.DisplayName));
            Assert.Same(first, node.Children[0]);
            Assert.Equal(new[] { "ALICE", "10.0.0.21", "QPADEV0001", "orders", "SIGNON", "2024-03-05 08:14:02", "off" },
                Texts(first.SubItemDisplayNames));
        }

        [Fact]
        public void SessionInfoShowsItsFieldsAndPackages()
        {
            var node = new SessionScopeNode(NewServerData(), "S1002");
            // The info form hosts its ListView as the first child control.
            var list = (ListView)((FormView)SnapInHost.ShowView(node)).Control.Controls[0];
            Wait.Until(() => list.Items.Count > 0);

            var rows = list.Items.Cast<ListViewItem>().Select(i => i.Text + "=" + i.SubItems[1].Text).ToArray();
            Assert.Contains("User name=BOB", rows);
            Assert.Contains("Label=Warehouse scanner 2", rows);
            Assert.Contains("Screen count=17", rows);
            // The last three rows are a Packages heading with an empty value, then the packages
            // numbered 2 and then 1.
            Assert.Equal(new[] { "Packages=", "2=packages/inventory.pkg", "1=packages/orders.pkg" }, rows.Skip(rows.Length - 3));
        }

        [Fact]
        public void SessionScreenYieldsHtmlWithTextColoursAndCursor()
        {
            var node = new SessionScopeNode(NewServerData(), "S1003");
            string xml = null;
            // The raw screen XML is captured here and rendered by the test itself with Screen and
            // ToHtml.
            node.ScreenReceived += (s, e) => xml = e.ResponseData;
            // Index 1 picks the screen view, whose control is a WebBrowser, rather than the info
            // list that the other tests get by default.
            node.ViewDescriptions.DefaultIndex = 1;
            var view = (FormView)SnapInHost.ShowView(node);
            Wait.Until(() => xml != null);

            string html = Screen(xml).ToHtml();
            Assert.IsType<WebBrowser>(view.Control);
            Assert.Contains("font-family: DejaVu Sans Mono", html);
            Assert.Contains(">Order Entry</pre>", html);
            // Text holding an ampersand and angle brackets must come out HTML-encoded.
            Assert.Contains("Smith &amp; Sons &lt;Wholesale&gt;", html);
            // The cursor cell is its own run and carries both the underline and cursor classes.
            Assert.Contains("<pre style=\"color: rgb(255, 255, 0);background: rgb(0, 0, 0)\" class=\"underline cursor\" >0</pre>", html);
            Assert.Contains("<pre style=\"color: rgb(170, 0, 170)\" >e noon, gate B, ring twice</pre>", html);
        }

        // What the dialog does once the user has picked the file.
        private TipDowloadDialog StartTipDownload(string path)
        {
            var dialog = new TipDowloadDialog(NewServerData(), "S1001");
            // Sets the path the save dialog would have returned and then calls StartDownload
            // directly, so no file picker opens.
            typeof(TipDowloadDialog).GetField("savePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, path);
            typeof(TipDowloadDialog).GetMethod("StartDownload", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, null);
            return dialog;
        }

        [Fact]
        public void TipRecordDownloadsIntoAZipThatOpensAndFreesItsConnection()
        {
            // Puts stubs/bin, four levels above the test output folder, first on PATH, so programs
            // looked up on PATH are found there first.
            string bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/bin"));
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

            // A host gets two connections: a download that kept its answer open would stall the third.
            for (int i = 0; i < 3; i++)
            {
                string path = Path.Combine(Path.GetTempPath(), "tip_" + Guid.NewGuid() + ".zip");
                var dialog = StartTipDownload(path);
                // OK is the dialog's sign that the archive was written.
                Wait.Until(() => dialog.DialogResult == DialogResult.OK);

                using (var zip = ZipFile.OpenRead(path))
                {
                    // Names are sorted, so the order of entries inside the archive does not
                    // matter.
                    Assert.Equal(new[] { "info.json", "screen.xml", "session.log" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n));
                }
                File.Delete(path);
            }

            // One more request after the three downloads; it would time out if their connections
            // were still held.
            var list = (ListView)((FormView)SnapInHost.ShowView(new SessionScopeNode(NewServerData(), "S1001"))).Control.Controls[0];
            Wait.Until(() => list.Items.Count > 0);
        }

        [Fact]
        public void TipRecordDownloadThatCannotWriteIsNotOpened()
        {
            // The folder picked is gone by the time the file is written.
            var dialog = StartTipDownload(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "tip.zip"));
            // The inner wait runs until the dialog disposes itself, while WhileFormShows reads the
            // modal message box raised by the failed write and closes it.
            string box = Wait.WhileFormShows(() => Wait.Until(() => dialog.IsDisposed), Wait.MessageBoxText);

            Assert.StartsWith("Writing file error: Could not to write file", box);
            // The failure path must not report OK to the caller.
            Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
        }

        [Fact]
        public void TipRecordDownloadCancelledBeforeTheAnswerWritesNothing()
        {
            string path = Path.Combine(Path.GetTempPath(), "tip_" + Guid.NewGuid() + ".zip");
            var dialog = StartTipDownload(path);
            var model = typeof(TipDowloadDialog).GetField("model", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
            // The pending LogTipGet sits in the dialog's model; listening on it tells the test
            // when the server answered.
            var request = (LogTipGet)model.GetType().GetField("restLogTipGet", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(model);
            bool answered = false;
            request.ResponseReceived += (s, e) => answered = true;

            // Cancel is clicked before the answer arrives, and the test then waits for that
            // answer, so the check below runs after the dialog has had its chance to keep it.
            typeof(TipDowloadDialog).GetMethod("buttonCancel_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
            Wait.Until(() => answered);

            // A cancelled dialog holds no response, so nothing gets written to the path.
            Assert.Null(typeof(TipDowloadDialog).GetField("response", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog));
        }

        [Fact]
        public void RecordingIsListedDownloadedAndDeleted()
        {
            var node = new TipRecordingsScopeNode(NewServerData());
            var list = (ListView)((FormView)SnapInHost.ShowView(node)).Control;
            Wait.Until(() => list.Items.Count == 2);
            Assert.Equal(new[] { "recordings/S1001_20240305_081402.zip", "recordings/S1002_20240305_083011.zip" }, Texts(list.Items));

            // The list is never shown on screen, so its handle is created here before an item is
            // selected.
            list.CreateControl();
            list.Items[1].Selected = true;
            Assert.Equal("recordings/S1002_20240305_083011.zip", node.SelectedRecording);
            string path = Path.Combine(Path.GetTempPath(), "rec_" + Guid.NewGuid() + ".zip");
            node.Download(node.SelectedRecording, path);
            // File.Exists alone could pass while the file is still empty, so the length is checked
            // too.
            Wait.Until(() => File.Exists(path) && new FileInfo(path).Length > 0);
            using (var zip = ZipFile.OpenRead(path))
            {
                Assert.NotEmpty(zip.Entries);
            }
            File.Delete(path);

            node.Delete(node.SelectedRecording);
            // After the delete, the list refreshes down to the one remaining recording.
            Wait.Until(() => list.Items.Count == 1);
            Assert.Equal(new[] { "recordings/S1001_20240305_081402.zip" }, Texts(list.Items));
        }

        [Fact]
        public void UserLogOnAndOffShowsInTheRecordingState()
        {
            var node = new SessionScopeNode(NewServerData(), "S1002");
            // Gives the node a known user name, so SubItemDisplayNames holds just that name and
            // the recording state.
            node.Update(new[] { "S1002", "BOB" });

            // Recording is a nullable flag that changes only once the server has answered
            // SetUserLog, hence the wait.
            node.SetUserLog(true);
            Wait.Until(() => node.Recording == true);
            Assert.Equal(new[] { "BOB", "on" }, Texts(node.SubItemDisplayNames));

            node.SetUserLog(false);
            Wait.Until(() => node.Recording == false);
            Assert.Equal(new[] { "BOB", "off" }, Texts(node.SubItemDisplayNames));
        }

        [Fact]
        public void ScreenModelWrapsAFieldPastTheRightEdgeAndPutsEmulatorInformationUnderTheScreen()
        {
            // A 6-wide field at x=7 on a 10-wide screen: ABC fills columns 7 to 9 of row 0 and DEF
            // wraps to columns 0 to 2 of row 1.
            var screen = Screen(ScreenXml(Field("ABCDEF", 7, 0, 6)));

            // Two screen rows plus the emulator information row make CY 3, and the MW field lands
            // on row 2.
            Assert.Equal(3, screen.CY);
            Assert.Equal("ABC", new string(Enumerable.Range(7, 3).Select(x => screen[x, 0].Value).ToArray()));
            Assert.Equal("DEF", new string(Enumerable.Range(0, 3).Select(x => screen[x, 1].Value).ToArray()));
            Assert.Equal("MW", new string(new[] { screen[0, 2].Value, screen[1, 2].Value }));
        }

        [Theory]
        [InlineData("&lt;a&amp;", 9, "<pre >&lt;a&amp; </pre>")]
        [InlineData("AB", 9, "<pre >AB  </pre><pre style=\"color: rgb(255, 255, 255);background: rgb(0, 0, 0)\" >CD</pre><pre >   </pre><pre class=\"cursor\" > </pre><br/>")]
        [InlineData("AB", 1, "<pre >A</pre><pre class=\"cursor\" >B</pre><pre >  </pre><pre style=")]
        public void HtmlEncodesTextAndSplitsRunsWhereTheFormatChangesAndAtTheCursor(string value, int cursorX, string expected)
        {
            // Each case puts a 4-wide field at (0,1) and a high-intensity CD at (4,1). With
            // cursorX 9, the cursor cell is the blank last column; with 1, it splits the first
            // field after A. The first case's escaped value is the three characters <a&, padded to
            // four and encoded again in the output.
            string html = Screen(ScreenXml(Field(value, 0, 1, 4) + Field("CD", 4, 1, 2, "high_intensity=\"true\""), cursorX)).ToHtml();

            Assert.Contains(expected, html);
        }

        [Theory]
        [InlineData(true, true, true, false, false, "Blue", false)]
        [InlineData(true, true, false, false, false, "Yellow", false)]
        [InlineData(true, false, true, false, false, "Magenta", false)]
        [InlineData(true, false, false, false, false, "Cyan", false)]
        [InlineData(false, false, true, false, false, "Red", false)]
        [InlineData(false, true, true, false, false, "Red", true)]
        [InlineData(false, true, false, false, false, "White", false)]
        [InlineData(false, true, false, true, true, "Black", false)]
        [InlineData(false, false, false, true, false, null, false)]
        public void Converts5250AttributesToColours(bool column, bool high, bool blink, bool underline, bool inverse, string colour, bool blinks)
        {
            // With column set, each of the four combinations of high intensity and blink picks its
            // own colour and Blink stays off. Without it, the cases give Red, White or, with
            // inverse, Black, and Blink stays on only for high intensity with blink. Underline
            // alone leaves Foreground null.
            var format = Converter5250.Convert(new DisplayFormat { Column = column, HighIntensity = high, Blink = blink, Underline = underline, Inverse = inverse });

            // Color equality also compares the name, so the converter is expected to return named
            // colours such as Color.Blue, not just equal ARGB values.
            Assert.Equal(colour == null ? (Color?)null : Color.FromName(colour), format.Foreground);
            Assert.Equal(blinks, format.Blink);
        }
    }
}
