/*
 * Checks that the snap-in's saved custom data, UTF-16 JSON with a version and a server list,
 * becomes one ServerScopeNode per server under the root. A console file written and read back
 * through SnapInHost must restore the same servers, including log colours and pattern changed
 * after loading. Data with another version number still loads its servers and gets default log
 * colours.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server;
using Xunit;

namespace Welravo.JalreTec.ManagementConsole.Tests
{
    public class StartTests
    {
        private static byte[] Utf16(string json)
        {
            // Encoding.Unicode gives UTF-16 little-endian, and GetBytes adds no byte-order mark.
            return Encoding.Unicode.GetBytes(json);
        }

        private static List<ServerScopeNode> ServerNodes(SnapInBase snapIn)
        {
            // Only ServerScopeNode children count; any other root children are skipped.
            return snapIn.RootNode.Children.Cast<ScopeNode>().OfType<ServerScopeNode>().ToList();
        }

        [Fact]
        public void SavedServersReopenWithTheirLogColoursAndPattern()
        {
            var snapIn = SnapInHost.Create(typeof(LegaSnapIn));
            SnapInHost.LoadCustomData(snapIn, Utf16(
                "{\"version\":2,\"serverList\":[" +
                "{\"name\":\"Engine\",\"hostname\":\"localhost\",\"port\":\"8080\",\"secure\":false,\"username\":\"admin\",\"password\":\"secret\"}," +
                "{\"name\":\"Balancer\",\"hostname\":\"localhost\",\"port\":\"8090\",\"secure\":true,\"username\":\"\",\"password\":\"\"}]}"));

            var nodes = ServerNodes(snapIn);
            Assert.Equal(new[] { "Engine", "Balancer" }, nodes.Select(n => n.DisplayName));
            // Changes made after loading, which the round trip below must keep.
            nodes[0].ServerData.LogColors.Info = Color.Orange;
            nodes[0].ServerData.LogPattern = "%level %message%newline";

            string file = Path.GetTempFileName();
            SnapInHost.WriteConsoleFile(file, snapIn);
            string assemblyPath, typeName;
            // Besides the custom data, ReadConsoleFile returns the snap-in type recorded in the
            // file, checked below.
            byte[] data = SnapInHost.ReadConsoleFile(file, out assemblyPath, out typeName);
            var reopened = SnapInHost.Create(typeof(LegaSnapIn));
            SnapInHost.LoadCustomData(reopened, data);

            var servers = ServerNodes(reopened).Select(n => n.ServerData).ToList();
            Assert.Equal(typeof(LegaSnapIn).FullName, typeName);
            Assert.Equal(new[] { "Engine", "Balancer" }, servers.Select(s => s.Name));
            Assert.Equal(Color.Orange.ToArgb(), servers[0].LogColors.Info.ToArgb());
            Assert.Equal("%level %message%newline", servers[0].LogPattern);
            Assert.True(servers[1].Secure);
            Assert.Equal("8090", servers[1].Port);
        }

        [Fact]
        public void AFileOfAnotherVersionStillLoadsItsServers()
        {
            var snapIn = SnapInHost.Create(typeof(LegaSnapIn));
            // A version 1 entry carries only name, hostname and port.
            SnapInHost.LoadCustomData(snapIn, Utf16(
                "{\"version\":1,\"serverList\":[{\"name\":\"Old\",\"hostname\":\"old-host\",\"port\":\"81\"}]}"));

            var server = ServerNodes(snapIn).Single().ServerData;
            Assert.Equal("old-host", server.Hostname);
            // The data never set a Fatal colour, yet it comes back red.
            Assert.Equal(Color.Red.ToArgb(), server.LogColors.Fatal.ToArgb());
        }
    }
}
