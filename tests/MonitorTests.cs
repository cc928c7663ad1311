/*
 * Tests the monitor children of a server node. The console node streams log lines into a coloured
 * RichTextBox, and the levels node lists and sets logger levels. The ConsoleAppenderListener
 * decodes length-prefixed JSON log events from TCP connections. Monitor loads a snap-in from JSON
 * custom data describing one server on the StandInServer's port, then returns the Monitor node's
 * children. UI tests install a WindowsFormsSynchronizationContext so answers are posted to this
 * thread while Wait pumps it. Receive clears that context, so the listener's events run on its own
 * thread and collect in a BlockingCollection.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console.Log4cplus;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Levels;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server;
using Xunit;

namespace Welravo.JalreTec.ManagementConsole.Tests
{
    public class MonitorTests
    {
        // The engine children of a server node of a snap-in, as the console has them; answers come
        // on this (UI) thread.
        private static ScopeNode[] Monitor(StandInServer server, out ServerScopeNode serverNode)
        {
            // Set before any request starts, so every answer is posted to this thread's message
            // loop.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var snapIn = SnapInHost.Create(typeof(LegaSnapIn));
            // The custom data is UTF-16 JSON with version 2 and a single server entry, so RootNode
            // ends up with exactly one child.
            SnapInHost.LoadCustomData(snapIn, Encoding.Unicode.GetBytes("{\"version\":2,\"serverList\":[{\"name\":\"E\"," +
                "\"hostname\":\"127.0.0.1\",\"port\":\"" + server.Port + "\",\"username\":\"admin\",\"password\":\"secret\"}]}"));
            serverNode = (ServerScopeNode)snapIn.RootNode.Children[0];
            // Adds the engine children to the server node explicitly rather than through
            // SnapInHost.Expand; the Monitor child is then found by its display name.
            ServerScopeNode.AddEngineChildren(serverNode.Children, serverNode.ServerData);
            var monitor = serverNode.Children.Cast<ScopeNode>().Single(n => n.DisplayName == "Monitor");
            // Callers cast element 0 to ConsoleScopeNode and element 1 to LevelsScopeNode, so this
            // order must hold.
            return monitor.Children.Cast<ScopeNode>().ToArray();
        }

        private static RichTextBox OpenConsole(ConsoleScopeNode console)
        {
            SnapInHost.Expand(console);
            var box = ((FormView)SnapInHost.ShowView(console)).Control.Controls.OfType<RichTextBox>().Single();
            // Text containing "licence file" is taken as the sign that the first batch of lines is
            // in the box.
            Wait.Until(() => box.Text.Contains("licence file"));
            return box;
        }

        private static Color ColourOf(RichTextBox box, string text)
        {
            // Selects the last occurrence, so a repeated text yields the newest line's colour. A
            // missing text gives LastIndexOf -1, and Select then throws.
            box.Select(box.Text.LastIndexOf(text, StringComparison.Ordinal), text.Length);
            return box.SelectionColor;
        }

        [Fact]
        public void ConsoleShowsTheEngineLinesColouredByLevel()
        {
            using (var server = new StandInServer())
            {
                ServerScopeNode serverNode;
                var nodes = Monitor(server, out serverNode);
                var box = OpenConsole((ConsoleScopeNode)nodes[0]);
                Assert.Contains("INFO  [admin-1] jalretec.admin - JalreTec GUI Engine 9.2 started", box.Text);
                // Colours are compared as ARGB values because Color equality also compares names.
                Assert.Equal(Color.Blue.ToArgb(), ColourOf(box, "JalreTec GUI Engine 9.2 started").ToArgb());

                ((LevelsScopeNode)nodes[1]).LogMonitorLevelPutRequest("jalretec.admin", "DEBUG");
                // The PUT sent through the levels node shows up in the console as a line of its
                // own, expected in lime.
                string line = "PUT /admin/log/monitor/level?name=jalretec.admin&level=DEBUG -> 200";
                Wait.Until(() => box.Text.Contains(line));
                Assert.Equal(Color.Lime.ToArgb(), ColourOf(box, line).ToArgb());
            }
        }

        [Fact]
        public void ClearAndNewSettingsApplyToTheNextLines()
        {
            using (var server = new StandInServer())
            {
                ServerScopeNode serverNode;
                var console = (ConsoleScopeNode)Monitor(server, out serverNode)[0];
                var box = OpenConsole(console);
                // ActionsPaneItems[0] is the clear action here; it empties the box at once, with
                // no wait.
                SnapInHost.InvokeAction(console, (Microsoft.ManagementConsole.Action)console.ActionsPaneItems[0]);
                Assert.Equal("", box.Text);

                // What LogSettingsDialog's OK does.
                console.ServerData.LogColors.Info = Color.Orange;
                // Colour and pattern are set on the shared ServerData and apply only to lines
                // received after the Refresh. This pattern has no padding or brackets, so the
                // first line is level, logger and message joined by bars and ending in a newline.
                console.ServerData.LogPattern = "%level|%logger|%message%newline";
                SnapInHost.Refresh(console);
                Wait.Until(() => box.Text.Contains("licence file"));
                // StartsWith also proves the cleared lines did not come back.
                Assert.StartsWith("INFO|jalretec.admin|JalreTec GUI Engine 9.2 started\n", box.Text);
                Assert.Equal(Color.Orange.ToArgb(), ColourOf(box, "JalreTec GUI Engine 9.2 started").ToArgb());
            }
        }

        [Fact]
        public void RemovingTheServerRemovesItsViewer()
        {
            using (var server = new StandInServer())
            {
                ServerScopeNode serverNode;
                OpenConsole((ConsoleScopeNode)Monitor(server, out serverNode)[0]);
                // Queries the server's troubleshooting text, which reports the number of connected
                // log viewers. A null response text becomes an empty string so the wait still
                // ends.
                Func<string> troubleshoot = () =>
                {
                    string text = null;
                    var request = new LogTroubleshootGet(serverNode.ServerData);
                    request.ResponseReceived += (s, e) => text = request.GetResponseText() ?? "";
                    request.GetResponseAsync();
                    Wait.Until(() => text != null);
                    return text;
                };
                Assert.Contains("Log viewers: 1", troubleshoot());
                // Shutting the server node down must end the console's viewer. The count is polled
                // because the server sees the removal later.
                serverNode.Shutdown();
                Wait.Until(() => troubleshoot().Contains("Log viewers: 0"));
            }
        }

        [Fact]
        public void LevelsListsTheLoggersAndSetsOne()
        {
            using (var server = new StandInServer())
            {
                ServerScopeNode serverNode;
                var node = Monitor(server, out serverNode)[1];
                var view = (FormView)SnapInHost.ShowView(node);
                var control = view.Control;
                // Shown as in the console: Mono's list view selects items only once it has a window.
                new Form { Controls = { control } }.Show();
                var list = control.Controls.OfType<ListView>().Single();
                var panel = control.Controls.OfType<Panel>().Single();
                var combo = panel.Controls.OfType<ComboBox>().Single();
                Func<string, string> levelOf = name => list.Items.Cast<ListViewItem>().Single(i => i.Text == name).SubItems[1].Text;
                // Five loggers are expected from the StandInServer.
                Wait.Until(() => list.Items.Count == 5);
                Assert.Equal("INFO", levelOf("root"));
                Assert.Equal("WARN", levelOf("jalretec.host"));

                // Selecting a logger fills the combo with eight level names and preselects that
                // logger's current level.
                list.Items.Cast<ListViewItem>().Single(i => i.Text == "jalretec.host").Selected = true;
                Wait.Until(() => combo.Items.Count == 8);
                Assert.Equal("WARN", combo.SelectedItem);
                combo.SelectedItem = "ERROR";
                // The panel's only button sends the chosen level, after which the list shows the
                // new value.
                panel.Controls.OfType<Button>().Single().PerformClick();
                Wait.Until(() => levelOf("jalretec.host") == "ERROR");

                // Once the console has closed the view, the next view's answers no longer reach it.
                typeof(Microsoft.ManagementConsole.View).GetMethod("DoShutdown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view,
                    new[] { typeof(SnapInHost).GetMethod("NewSyncStatus", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null) });
                // DoShutdown is invoked by reflection with a fresh sync status, as the console
                // closes a view. Clearing the old list lets the final assert show that nothing was
                // added back to it while the next view loaded its five rows.
                list.Items.Clear();
                var next = ((FormView)SnapInHost.ShowView(node)).Control.Controls.OfType<ListView>().Single();
                Wait.Until(() => next.Items.Count == 5);
                Assert.Empty(list.Items);
            }
        }

        [Fact]
        public void RootDefaultIsSentWithoutALevel()
        {
            using (var server = new StandInServer())
            {
                ServerScopeNode serverNode;
                var levels = (LevelsScopeNode)Monitor(server, out serverNode)[1];
                LogMonitorLevelGet.JsonResponse[] list = null;
                bool ok = false;
                // Each PUT is followed by a new level list, and list[0] is the root logger.
                levels.LogMonitorLevelGetReceived += (s, e) => list = e.ResponseData;
                levels.LogMonitorLevelPutReceived += (s, e) => ok = e.IsOk;
                levels.LogMonitorLevelPutRequest("root", "WARN");
                Wait.Until(() => list != null && list[0].level == "WARN");
                // After "default" the root is reported at INFO again, and every PUT answer was OK.
                levels.LogMonitorLevelPutRequest("root", "default");
                Wait.Until(() => list[0].level == "INFO");
                Assert.True(ok);
            }
        }

        [Fact]
        public void LevelNamesFallBackToDefaultValuesWhenTheRequestFails()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // Nothing is expected to listen on port 1 of the loopback, so the request fails.
            var levels = new LevelsScopeNode(new ServerData { Hostname = "127.0.0.1", Port = "1" });
            LogLevelValuesGet.ServerLogLevel[] values = null;
            levels.LogLevelValuesGetReceived += (s, e) => values = e.ResponseData;
            // Asking for the monitor levels also asks for the level names. On failure the handler
            // receives the shared DefaultValues array itself, which Assert.Same checks by
            // reference.
            levels.LogMonitorLevelGetRequest();
            Wait.Until(() => values != null);
            Assert.Same(LogLevelValuesGet.DefaultValues, values);
        }

        private static byte[] Frame(int level, long time)
        {
            byte[] json = Encoding.UTF8.GetBytes("{\"level\":" + level + ",\"logger\":\"jalretec.x\",\"thread\":\"t-1\"," +
                "\"message\":\"hello\",\"time\":" + time + ",\"file\":\"a.cpp\",\"line\":42}");
            // The header is a four-byte big-endian length followed by the JSON, with only the low
            // two bytes filled, so payloads stay under 65536 bytes. For 300 bytes the header is 0,
            // 0, 1, 44.
            return new byte[] { 0, 0, (byte)(json.Length >> 8), (byte)json.Length }.Concat(json).ToArray();
        }

        // Starts a listener that raises its lines on the receiving thread, and sends it the bytes.
        private static BlockingCollection<ConsoleAppenderMessageEventArgs> Receive(ServerData serverData, params byte[][] connections)
        {
            // Cleared so the listener does not post events to a loop nobody pumps here; its
            // handlers then run on the receiving thread.
            SynchronizationContext.SetSynchronizationContext(null);
            var lines = new BlockingCollection<ConsoleAppenderMessageEventArgs>();
            var listener = new ConsoleAppenderListener(serverData);
            listener.MessageAppended += (s, e) => lines.Add(e);
            // The port is read from listener.Port after Start, because ServerData carries none.
            listener.Start();
            foreach (var bytes in connections)
            {
                // Each byte array goes over its own connection, which the using block closes, so
                // the listener sees each stream end.
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, listener.Port);
                    client.GetStream().Write(bytes, 0, bytes.Length);
                }
            }
            // Lines may still be arriving when this returns, so callers take them with a timeout.
            return lines;
        }

        /// <summary>
        /// The cases mark the level bands. Anything below 10000, negatives included, is TRACE, and
        /// 50000 and above is FATAL. 45000 lies between WARN's 30000 and FATAL's 50000 and comes
        /// out as ERROR.
        /// </summary>
        [Theory]
        [InlineData(-1, "TRACE")]
        [InlineData(0, "TRACE")]
        [InlineData(9999, "TRACE")]
        [InlineData(10000, "DEBUG")]
        [InlineData(20000, "INFO")]
        [InlineData(30000, "WARN")]
        [InlineData(45000, "ERROR")]
        [InlineData(50000, "FATAL")]
        [InlineData(60000, "FATAL")]
        public void AReceivedEventIsFormattedWithThePatternAndColouredByItsLevel(int level, string name)
        {
            // The pattern uses every field of the frame: date with milliseconds, level padded to
            // five, thread, logger, file and line, then message and newline.
            var serverData = new ServerData { LogPattern = "%date{yyyy-MM-dd HH:mm:ss,fff} %-5level [%thread] %logger %file:%line - %message%newline" };
            // One distinct colour per level, from TRACE to FATAL, so the expected colour is found
            // by the level name's index.
            var colours = new[] { Color.Gray, Color.Green, Color.Blue, Color.Orange, Color.Red, Color.Magenta };
            serverData.LogColors.Trace = colours[0];
            serverData.LogColors.Debug = colours[1];
            serverData.LogColors.Info = colours[2];
            serverData.LogColors.Warn = colours[3];
            serverData.LogColors.Error = colours[4];
            serverData.LogColors.Fatal = colours[5];

            ConsoleAppenderMessageEventArgs line;
            // The time field is read as milliseconds since the Unix epoch in UTC and printed in
            // local time, keeping the 123 milliseconds.
            Assert.True(Receive(serverData, Frame(level, 1700000000123)).TryTake(out line, 10000));
            var time = new DateTime(2023, 11, 14, 22, 13, 20, 123, DateTimeKind.Utc).ToLocalTime();
            // %-5level pads a short name such as INFO to five characters, and %newline gives
            // Environment.NewLine.
            Assert.Equal(time.ToString("yyyy-MM-dd HH:mm:ss,fff ") + name.PadRight(5) + " [t-1] jalretec.x a.cpp:42 - hello" + Environment.NewLine, line.Message);
            int index = Array.IndexOf(new[] { "TRACE", "DEBUG", "INFO", "WARN", "ERROR", "FATAL" }, name);
            Assert.Equal(colours[index].ToArgb(), line.Color.ToArgb());
        }

        [Fact]
        public void AFrameCutShortGivesNoLineAndTheNextConnectionStillWorks()
        {
            var frame = Frame(20000, 0);
            // The first connection carries a whole frame followed by a copy missing its last three
            // bytes. The second connection carries one whole frame.
            var lines = Receive(new ServerData { LogPattern = "%message" }, frame.Concat(frame.Take(frame.Length - 3)).ToArray(), frame);
            ConsoleAppenderMessageEventArgs line;
            Assert.True(lines.TryTake(out line, 10000));
            Assert.True(lines.TryTake(out line, 10000));
            // Exactly two lines arrive, one per whole frame; half a second with no third shows the
            // cut frame was dropped.
            Assert.False(lines.TryTake(out line, 500));
        }
    }
}
