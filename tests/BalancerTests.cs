using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Configuration.LogProperties;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Backends;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Backends.Backend;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Connections;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.ProductInfo;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server;
using Xunit;

namespace Welravo.JalreTec.ManagementConsole.Tests
{
    /// <summary>
    /// Against the stand-in balancer: backends 1 and 2 (engine-1, engine-2), client connections
    /// 1 to 3, session ids ending in -backend id.
    /// </summary>
    public sealed class BalancerTests : IDisposable
    {
        /// <summary>
        /// One server per test instance; it is disposed in Dispose, so no state carries over from
        /// one test to the next.
        /// </summary>
        private readonly StandInServer server = new StandInServer("balancer");
        private readonly ServerScopeNode balancer;

        public BalancerTests()
        {
            // Answers come back on this thread, as they do on the console's UI thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            balancer = new ServerScopeNode(server.NewServerData("LB"));
            SnapInHost.Refresh(balancer);
            // The constructor returns only once the balancer's children exist, so Child<T> can
            // find them in every test.
            Wait.Until(() => balancer.Children.Count > 0);
        }

        public void Dispose()
        {
            server.Dispose();
        }

        private static T Child<T>(ScopeNode parent)
        {
            // Single makes the lookup fail when the parent has no child of type T, or more than
            // one.
            return parent.Children.Cast<ScopeNode>().OfType<T>().Single();
        }

        private static string Row(Control control, string name)
        {
            // Single requires exactly one ListView directly in the control. The first item whose
            // text equals name is taken.
            var item = control.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == name);
            // Null when the row is absent yet, which lets callers wait for a row to appear.
            // Otherwise the value is the second column.
            return item == null ? null : item.SubItems[1].Text;
        }

        private static void Act(ScopeNode node, string action)
        {
            // The action is matched by its exact display name; Single throws if the node offers
            // none or two with that name, so a renamed action fails the test here.
            SnapInHost.InvokeAction(node, node.ActionsPaneItems.Cast<Microsoft.ManagementConsole.Action>().Single(a => a.DisplayName == action));
        }

        private BackendsScopeNode ExpandedBackends(int count)
        {
            var backends = Child<BackendsScopeNode>(balancer);
            SnapInHost.Expand(backends);
            // Waits for an exact count, so the test starts only after the whole backend list has
            // arrived.
            Wait.Until(() => backends.Children.Count == count);
            return backends;
        }

        // Loads jalretec.properties through the backend's Configuration child.
        private static RestApiEventArgs LoadProperties(BackendScopeNode backend)
        {
            var properties = Child<PropertiesScopeNode>(backend.Children[0]);
            RestApiEventArgs answer = null;
            // Attached before the request is sent, so an answer that comes back at once is not
            // missed.
            properties.LoadRequestReceived += (s, e) => answer = e;
            properties.LoadRequestInvoke();
            Wait.Until(() => answer != null);
            return answer;
        }

        private static List<long> Ids(ScopeNode backends)
        {
            // Each node's Tag holds the backend's id as a boxed long, and the cast throws on
            // anything else; the ids keep the children's order.
            return backends.Children.Cast<ScopeNode>().Select(n => (long)n.Tag).ToList();
        }

        [Fact]
        public void BalancerViewShowsStatusStatisticsAndSessions()
        {
            var control = ((FormView)SnapInHost.ShowView(balancer)).Control;
            // A session row, a statistics row and a status row come from separate answers, so the
            // test waits for all three before reading any.
            Wait.Until(() => Row(control, "S1002-2") != null && Row(control, "Requests") != null && Row(control, "Host name") != null);

            Assert.Equal("JTLB01", Row(control, "Host name"));
            Assert.Equal("epoll", Row(control, "I/O notification"));
            Assert.Equal("8", Row(control, "Hardware concurrency"));
            // A lower bound only, because the count can grow while the view itself is requesting.
            Assert.True(long.Parse(Row(control, "Connections total")) >= 3210);
            Assert.StartsWith("backend engine-1 (1), client 10.0.0.21", Row(control, "S1001-1"));

            // Each request counts: Refresh shows the count grown by the view's own requests.
            string requests = Row(control, "Requests");
            SnapInHost.Refresh(balancer);
            Wait.Until(() => Row(control, "Requests") != requests);
        }

        [Fact]
        public void OverlappingRequestsEachGetTheirOwnAnswer()
        {
            var model = new RestApiModel(server.NewServerData("LB"));
            var ids = new List<long>();
            // Both requests go out before either answer is in; each answer carries its own backend
            // id.
            model.BalancerBackendGetReceived += (s, e) => ids.Add(e.ResponseData.backend.id);

            model.BalancerBackendGetRequest("1");
            model.BalancerBackendGetRequest("2");

            Wait.Until(() => ids.Count == 2);
            // The answers may arrive in either order, so the ids are sorted before comparing.
            Assert.Equal(new long[] { 1, 2 }, ids.OrderBy(id => id));
        }

        [Fact]
        public void ResetStatisticsZeroesTheCountersInTheView()
        {
            var control = ((FormView)SnapInHost.ShowView(balancer)).Control;
            // Waiting for a count above 12800 first means the later drop below 10 can come only
            // from the reset, not from a view that had not loaded yet.
            Wait.Until(() => Row(control, "Requests") != null && long.Parse(Row(control, "Requests")) > 12800);

            Act(balancer, "Reset statistics");

            // Only the requests since the reset are counted: the view's three.
            Wait.Until(() => long.Parse(Row(control, "Requests")) < 10);
        }

        [Fact]
        public void SupportDataLandsInTheFile()
        {
            // GetTempFileName creates the file; deleting it means File.Exists turns true only once
            // the save has written it.
            string file = Path.GetTempFileName();
            File.Delete(file);

            balancer.SaveLoadBalancerSupportData(file);

            Wait.Until(() => File.Exists(file));
            using (var zip = ZipFile.OpenRead(file))
            {
                Assert.Contains("status.json", zip.Entries.Select(e => e.Name));
            }
        }

        [Fact]
        public void StopBalancerTakesItOffline()
        {
            bool offline = false;
            // Attached before the action, so the Offline event cannot be raised unheard.
            balancer.ServerData.Offline += (s, e) => offline = true;

            Act(balancer, "Stop balancer");

            Wait.Until(() => offline);
        }

        [Fact]
        public void AFailedStartIsReportedAndTheListStays()
        {
            var backends = ExpandedBackends(2);

            // Starting engine-1 again is refused with a 400; the message read from the shown form
            // carries it, and the ids stay [1, 2], so a failed start leaves the list as it was.
            string message = Wait.WhileFormShows(() => backends.StartBackend("engine-1"), Wait.MessageBoxText);

            Assert.StartsWith("Start backend: Failed to start a new backend: ", message);
            Assert.Contains("400", message);
            Assert.Equal(new long[] { 1, 2 }, Ids(backends));
        }

        [Fact]
        public void FindSessionFindsRowsOfAllBackends()
        {
            var backends = ExpandedBackends(2);

            var found = Wait.WhileFormShows(() => Act(backends, "Find Session"), form =>
            {
                var list = form.Controls.OfType<ListView>().Single();
                // This count is taken before the filter text is set, so it holds the rows of both
                // backends, 6; after typing, only the two S1002 rows remain, one from each
                // backend.
                int all = list.Items.Count;
                form.Controls.OfType<TextBox>().Single().Text = "bob";
                return new { all, rows = list.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text).ToList() };
            });

            Assert.Equal(6, found.all);
            Assert.Equal(new[] { "1 S1002-1", "2 S1002-2" }, found.rows);
        }

        [Theory]
        [InlineData("", new[] { 0, 1, 2 })]
        [InlineData("s1002", new[] { 1 })]
        [InlineData("10.0.0", new[] { 0, 1 })]
        [InlineData("nobody", new int[0])]
        public void FindFilterKeepsRowsWithACellHoldingTheTextInAnyCase(string text, int[] expected)
        {
            var rows = new[]
            {
                new[] { "1", "S1001-1", "ALICE", "10.0.0.21" },
                new[] { "1", "S1002-1", "BOB", "10.0.0.34" },
                new[] { "2", "S1003-2", "CAROL", "192.168.5.12" }
            };

            Assert.Equal(expected.Select(i => rows[i]), FindSessionDialog.Find(rows, text));
        }

        [Theory]
        [InlineData("Stop", new long[] { 2 })]
        [InlineData("Restart", new long[] { 1, 2 })]
        public void EngineChildRowRefreshThenStopOrRestartAndTheListRefreshes(string action, long[] ids)
        {
            var backends = ExpandedBackends(2);
            var first = (BackendScopeNode)backends.Children[0];
            // Its engine child reaches backend 1 (the balancer has no log properties); the Refresh
            // verb fetches its row with the traffic.
            Assert.True(LoadProperties(first).IsOk);
            SnapInHost.Refresh(first);
            // Column 4 reads "0" in a fresh row (see the column test below), so a non-zero value
            // shows that the Refresh fetched the row.
            Wait.Until(() => first.SubItemDisplayNames[4] != "0");

            Act(first, action);

            // After Stop the first row left is backend 2, which was never refreshed. After Restart
            // it is backend 1 again, with its column back at "0".
            Wait.Until(() => Ids(backends).SequenceEqual(ids) && ((ScopeNode)backends.Children[0]).SubItemDisplayNames[4] == "0");
        }

        [Fact]
        public void ABackendThatStopsAnsweringIsTakenOffTheList()
        {
            var backends = ExpandedBackends(2);
            var second = (BackendScopeNode)backends.Children[1];
            // Stopped behind the console's back.
            var model = new RestApiModel(balancer.ServerData);
            bool stopped = false;
            model.BalancerBackendsStopPostSending += (s, e) => { };
            model.BalancerBackendsStopPostReceived += (s, e) => stopped = e.IsOk;
            model.BalancerBackendsStopPostRequest(2);
            Wait.Until(() => stopped);

            // Its engine child gets 503 for backend 2: ServerData.Offline fetches the list again.
            Assert.False(LoadProperties(second).IsOk);

            // No Refresh is invoked: only the failed load can bring the list down to backend 1.
            Wait.Until(() => Ids(backends).SequenceEqual(new long[] { 1 }));
        }

        [Fact]
        public void BackendColumnsStartAndTheMergeByIdKeepsAddsRemoves()
        {
            var backends = ExpandedBackends(2);
            var second = backends.Children[1];
            // Backend 1's row: its id, its name, an address on the port after the server's own,
            // then three more columns.
            Assert.Equal(new[] { "1", "engine-1", "127.0.0.1:" + (server.Port + 1), "3", "0", "0" },
                ((ScopeNode)backends.Children[0]).SubItemDisplayNames.Cast<string>());

            backends.StartBackend("engine-9");
            Wait.Until(() => backends.Children.Count == 3);
            Act(backends.Children[0], "Stop");

            Wait.Until(() => Ids(backends).SequenceEqual(new long[] { 2, 3 }));
            // Same, not Equal: the merge by id keeps the existing node for backend 2 instead of
            // building a new one, while backend 1's node is removed.
            Assert.Same(second, backends.Children[0]);
            // The backend started here was given id 3 and shows its name as the node's display
            // name.
            Assert.Equal("engine-9", backends.Children[1].DisplayName);
        }

        [Fact]
        public void ANullBackendsListChangesNothing()
        {
            var backends = ExpandedBackends(2);
            var nodes = backends.Children.Cast<ScopeNode>().ToList();
            var args = new BalancerBackendsGetEventArgs(new RestApiEventArgs(new BalancerBackendsGet(balancer.ServerData)))
            {
                ResponseData = new BalancerBackendsGet.JsonResponse { backends = null }
            };

            // The handler is private, so it is called through reflection, with a null sender and a
            // response whose backends list is null.
            typeof(BackendsScopeNode).GetMethod("OnBalancerBackendsGetReceived", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(backends, new object[] { null, args });

            // The same node objects in the same order: nothing was removed, added or rebuilt.
            Assert.Equal(nodes, backends.Children.Cast<ScopeNode>());
        }

        [Fact]
        public void TheSelectedConnectionStopsAndTheListRefreshes()
        {
            var connections = Child<ConnectionsScopeNode>(balancer);
            var control = ((FormView)SnapInHost.ShowView(connections)).Control;
            var list = control.Controls.OfType<ListView>().Single();
            // Five connections are listed before the stop.
            Wait.Until(() => list.Items.Count == 5);

            // Shown in a window, as the console does, so that the selection reaches the button.
            var window = new Form();
            window.Controls.Add(control);
            window.Show();
            // The second of the five rows is selected; the ids left afterwards show it was
            // connection 2.
            list.Items[1].Selected = true;
            // The view's single Panel holds a single Button, and the click goes to it.
            control.Controls.OfType<Panel>().Single().Controls.OfType<Button>().Single().PerformClick();

            Wait.Until(() => list.Items.Count == 4);
            Assert.Equal(new[] { "1", "3", "101", "102" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
            window.Close();
        }

        [Fact]
        public void ProductInfoShowsConfigLibrariesAndBackend()
        {
            var node = Child<ProductInfoScopeNode>(balancer);
            // Heard before the view: the backend info then reads as from a server that sends Build as null.
            node.BalancerInfoGetReceived += (s, e) => e.ResponseData.backend_info.Build = null;
            var control = ((FormView)SnapInHost.ShowView(node)).Control;

            Wait.Until(() => Row(control, "Version") != null);
            // The Build set to null by the handler above shows as an empty value, not as a missing
            // row.
            Assert.Equal("", Row(control, "Build"));
            Assert.Equal("least-sessions", Row(control, "balancing"));
            Assert.Equal("3.0.11", Row(control, "OpenSSL"));
            Assert.Equal("JalreTec GUI Engine", Row(control, "Product"));
        }
    }
}
