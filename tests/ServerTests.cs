/*
 * Runs the root and server nodes of a snap-in against StandInServer instances. xUnit builds a new
 * instance per test, so each test gets a new snap-in from the constructor. The tests cover adding,
 * saving and editing servers, discovery, the engine's status view and actions, certificate
 * acceptance and credentials after a 401. Expanded adds a server and expands its node, EngineNode
 * also waits for children, and ShownStatus waits for the Product row read through Row. Tests that
 * send requests call OnUiThread first, directly or through Expanded, so answers are posted to this
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.ScopeNodes;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Configuration;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.Root;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.Root.Discover;
using Xunit;
using View = Microsoft.ManagementConsole.View;

namespace Welravo.JalreTec.ManagementConsole.Tests
{
    /// <summary>
    /// The root's and the server node's jobs against the stand-in server. Answers arrive on this
    /// thread, as on the console's UI thread, while Wait pumps the message loop.
    /// </summary>
    public class ServerTests
    {
        private readonly SnapInBase snapIn;
        private readonly RootScopeNode root;

        public ServerTests()
        {
            snapIn = SnapInHost.Create(typeof(LegaSnapIn));
            root = (RootScopeNode)snapIn.RootNode;
        }

        private void OnUiThread()
        {
            // Installed before requests start, so their answers are posted back to this thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        private ServerScopeNode Expanded(ServerData serverData)
        {
            OnUiThread();
            root.AddServer(serverData);
            // AddServer appends, so the new node is the last child.
            var node = (ServerScopeNode)root.Children[root.Children.Count - 1];
            SnapInHost.Expand(node);
            return node;
        }

        private ServerScopeNode EngineNode(StandInServer server)
        {
            var node = Expanded(server.NewServerData());
            // Waits for children, so the expansion's first answers are in before the test goes on.
            Wait.Until(() => node.Children.Count > 0);
            return node;
        }

        // Shown, as the console shows a selected node: a failure of an answer still under way when the
        // test's server stops goes to the view and not to a message box.
        private static View ShownStatus(ScopeNode node)
        {
            // Waiting for the Product row shows the first status answer reached the view.
            var view = SnapInHost.ShowView(node);
            Wait.Until(() => Row(view, "Product") != null);
            return view;
        }

        private static ListView Rows(View view)
        {
            // Takes the ListView to be the view control's first child.
            return (ListView)((FormView)view).Control.Controls[0];
        }

        private static string Row(View view, string name)
        {
            var item = Rows(view).Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == name);
            // Returns null when the row is missing, so waits can poll for a row before it exists.
            return item == null ? null : item.SubItems[1].Text;
        }

        private static void Invoke(ScopeNode node, string actionName)
        {
            var action = node.ActionsPaneItems.Cast<Microsoft.ManagementConsole.Action>().Single(a => a.DisplayName == actionName);
            SnapInHost.InvokeAction(node, action);
        }

        [Fact]
        public void AddedServerIsSavedInTheConsoleFile()
        {
            // No request is needed, because the test only checks what the saved custom data holds.
            root.AddServer(new ServerData { Name = "Added", Hostname = "engine-host", Port = "8081", Secure = true, Username = "admin" });

            Assert.True(snapIn.IsModified);
            var reopened = SnapInHost.Create(typeof(LegaSnapIn));
            // The first snap-in's custom data is loaded into a second one; the fields that come
            // back show the entry survived the round trip.
            SnapInHost.LoadCustomData(reopened, SnapInHost.SaveCustomData(snapIn));
            var server = ((RootScopeNode)reopened.RootNode).ServerList.Single();
            Assert.Equal(new object[] { "Added", "engine-host", "8081", true, "admin" },
                new object[] { server.Name, server.Hostname, server.Port, server.Secure, server.Username });
        }

        [Fact]
        public void EditedServerListReordersAndRemoves()
        {
            // Three servers, A, B and C, with port "1".
            root.SetServerList(new[] { "A", "B", "C" }.Select(n => new ServerData { Name = n, Port = "1" }).ToList());
            var removed = root.Children[1];
            var list = root.ServerList;

            // Applying [C, A] reorders the list and drops B: B's node loses its parent and the
            // snap-in is marked modified.
            root.ApplyServerList(new List<ServerData> { list[2], list[0] });

            Assert.Equal(new[] { "C", "A" }, root.ServerList.Select(s => s.Name));
            Assert.Null(removed.Parent);
            Assert.True(snapIn.IsModified);
        }

        [Fact]
        public void DiscoverEndsInTheConsolesErrorMessage()
        {
            // The console shows what the action throws: here the Windows-only iphlpapi call fails.
            var error = Record.Exception(() => Invoke(root, "Discover Local Engines"));

            Assert.Contains("iphlpapi", error.Message);
            // A failed discovery adds no server.
            Assert.Empty(root.ServerList);
        }

        // A listening row of this process, as iphlpapi would give it.
        private class ThisProcessRow : IpHelperApi.ITCPROW
        {
            /// <summary>
            /// Reports a listening socket on loopback port 8080 owned by the current process.
            /// </summary>
            public TcpState getState() { return TcpState.Listen; }
            public int getPid() { return Process.GetCurrentProcess().Id; }
            public IPEndPoint getLocal() { return new IPEndPoint(IPAddress.Loopback, 8080); }
            public IPEndPoint getRemote() { return new IPEndPoint(IPAddress.Any, 0); }
        }

        [Theory]
        [InlineData("legasrv -y{0} -p 8080", "console.ini")]
        [InlineData("legasrv -y\"{0}\" -p 8080", "my console.ini")]
        public void DiscoverTakesTheConsoleIniAfterY(string commandLine, string name)
        {
            // A unique folder per run. The file is created empty, and only the resolved path is
            // compared.
            string ini = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), name);
            Directory.CreateDirectory(Path.GetDirectoryName(ini));
            File.WriteAllText(ini, "");
            var type = typeof(DiscoverLegauiteEngines);
            // TcpRowEx and resolveConsoleIni are private, so they are reached by reflection.
            var rowType = type.GetNestedType("TcpRowEx", BindingFlags.NonPublic);
            object row = Activator.CreateInstance(rowType);
            rowType.GetField("Row").SetValue(row, new TcpRow(new ThisProcessRow()));
            // The command line carries the ini path after -y, bare or in quotes when the name
            // contains a space.
            rowType.GetField("CommandLine").SetValue(row, string.Format(commandLine, ini));

            // For legasrv -y"<path>" -p 8080 the quotes are dropped and the full path is returned.
            Assert.Equal(ini, type.GetMethod("resolveConsoleIni", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { row }));
        }

        [Fact]
        public void EngineShowsItsChildrenActionsAndStatus()
        {
            using (var server = new StandInServer())
            {
                var node = EngineNode(server);
                var view = ShownStatus(node);

                Assert.IsType<ConfigurationScopeNode>(node.Children[0]);
                Assert.Equal(ServerType.Gui.ImageId, node.ImageId);
                Assert.Equal(new[] { "Stop Engine", "Restart Engine", "Reset Statistics", "Troubleshooting", "Support Data" },
                    node.ActionsPaneItems.Cast<Microsoft.ManagementConsole.Action>().Select(a => a.DisplayName));
                Assert.Equal("JalreTec GUI Engine", Row(view, "Product"));
                var names = Rows(view).Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
                // TotConnections must be the row right after Statistics, and the package names
                // must be the last rows after Packages, in this order.
                Assert.Equal(names.IndexOf("Statistics") + 1, names.IndexOf("TotConnections"));
                Assert.Equal(new[] { "orders", "inventory", "payroll" }, names.Skip(names.IndexOf("Packages") + 1));
            }
        }

        [Fact]
        public void BalancerIsNotShownAsAnEngine()
        {
            using (var server = new StandInServer("balancer"))
            {
                var node = Expanded(server.NewServerData());
                Wait.Until(() => node.Children.Count > 0);

                // Started as a balancer, the node gets children but no ConfigurationScopeNode.
                Assert.DoesNotContain(node.Children.Cast<ScopeNode>(), c => c is ConfigurationScopeNode);
            }
        }

        [Fact]
        public void ResetZeroesTheCountersAndRestartBringsBackTheStartOnes()
        {
            using (var server = new StandInServer())
            {
                var node = EngineNode(server);
                var view = ShownStatus(node);
                // The StandInServer starts with 7 failed connections.
                Assert.Equal("7", Row(view, "ConnFailed"));

                Invoke(node, "Reset Statistics");
                // Reset brings counters such as ConnFailed and MaxConnTime to zero.
                Wait.Until(() => Row(view, "ConnFailed") == "0");
                Assert.Equal("0", Row(view, "MaxConnTime"));

                // The stand-in restarts with the statistics of its data folder.
                Invoke(node, "Restart Engine");
                Wait.Until(() => Row(view, "ConnFailed") == "7");
            }
        }

        [Fact]
        public void StoppedEngineIsShownOffline()
        {
            using (var server = new StandInServer())
            {
                var node = EngineNode(server);
                var view = ShownStatus(node);

                Invoke(node, "Stop Engine");

                // Stopping switches the node's image to offline, and the Error row mentions
                // "stopped".
                Wait.Until(() => node.ImageId == (int)ImageType.SERVER_OFFLINE);
                Assert.Contains("stopped", Row(view, "Error"));
                SnapInHost.Refresh(node);
                // A later refresh fails at the status request, and the node stays offline.
                Wait.Until(() => Row(view, "Error").StartsWith("Server status failed"));
                Assert.Equal((int)ImageType.SERVER_OFFLINE, node.ImageId);
            }
        }

        [Fact]
        public void UnreachableServerShowsItsFailure()
        {
            // Nothing listens on port 1: the node's first request fails before any view shows.
            string message = Wait.WhileFormShows(() => Expanded(new ServerData { Name = "Nobody", Hostname = "127.0.0.1", Port = "1" }),
                Wait.MessageBoxText);

            // The message box text starts with the server's name.
            Assert.StartsWith("Nobody: Server status failed: ", message);
        }

        [Fact]
        public void TroubleshootingTextGoesToNotepad()
        {
            using (var server = new StandInServer())
            {
                var node = EngineNode(server);
                var view = ShownStatus(node);

                Invoke(node, "Troubleshooting");

                // Notepad's process and window calls are Windows-only: here they fail.
                Wait.Until(() => (Row(view, "Error") ?? "").StartsWith("Notepad could not show"));
            }
        }

        [Fact]
        public void SupportDataIsSavedUnderTheNameTheServerGives()
        {
            using (var server = new StandInServer())
            {
                var node = EngineNode(server);
                ShownStatus(node);
                // A separate RestApiModel fetches the support metadata. Its file name says where
                // to save, and its size gives the length of the finished file.
                var model = new RestApiModel(node.ServerData);
                RestApi.CppServer.Troubleshoot.SupportMetaGet.JsonResponse meta = null;
                model.SupportMetaGetSending += (s, e) => { };
                model.SupportMetaGetReceived += (s, e) => meta = e.ResponseData;
                model.SupportMetaGetRequest();
                Wait.Until(() => meta != null);
                string path = Path.Combine(Path.GetTempPath(), meta.filename);
                // Deleted first, so the existence check waits for this save.
                File.Delete(path);

                node.SaveSupportData(path);

                // A length equal to the metadata's size marks the file as complete. The zip is
                // then opened to find status.json.
                Wait.Until(() => File.Exists(path) && new FileInfo(path).Length == meta.size);
                using (var zip = ZipFile.OpenRead(path))
                {
                    Assert.Contains(zip.Entries, entry => entry.Name == "status.json");
                }
                // Removed so the temp folder is not left with the download.
                File.Delete(path);
            }
        }

        [Fact]
        public void UntrustedCertificateIsUsedOnceAccepted()
        {
            using (var server = new StandInServer("engine", secure: true))
            {
                // Secure on both sides, so the request goes over TLS to the StandInServer.
                var serverData = server.NewServerData(secure: true);
                // Already warned: no warning dialog, only the failure in a message box.
                serverData.IsCertWarned = true;
                ServerScopeNode node = null;
                // The first expansion fails on the certificate. WhileFormShows dismisses the
                // message box that reports it.
                Wait.WhileFormShows(() => node = Expanded(serverData), Wait.MessageBoxText);
                Wait.Until(() => serverData.Certificate != null);
                // Still readable after the handshake, for the warning and the certificate view.
                Assert.Contains("CN=127.0.0.1", serverData.Certificate.Subject);
                // The node has no children until the certificate is accepted.
                Assert.Equal(0, node.Children.Count);

                // After acceptance, requests succeed, children appear and IsCertVerified becomes
                // true.
                node.AcceptCertificate();

                Wait.Until(() => node.Children.Count > 0);
                ShownStatus(node);
                Assert.True(serverData.IsCertVerified);
            }
        }

        [Fact]
        public void CredentialsAskedForAfter401AreSavedAndUsed()
        {
            using (var server = new StandInServer())
            {
                var serverData = server.NewServerData();
                // Blank credentials make the first request fail with a 401.
                serverData.Username = serverData.Password = "";
                OnUiThread();
                root.AddServer(serverData);
                var node = (ServerScopeNode)root.Children[0];
                // Cleared so the final assert sees only the change made by SetCredentials.
                snapIn.IsModified = false;

                // What the credentials dialog's OK does.
                node.SetCredentials("admin", "secret");

                Wait.Until(() => node.Children.Count > 0);
                ShownStatus(node);
                Assert.True(snapIn.IsModified);
                // The new username is stored in the root's server list, which is what the console
                // file saves.
                Assert.Equal("admin", root.ServerList[0].Username);
            }
        }
    }
}
