/*
 * Tests the packages node against a StandInServer: listing packages with their info, downloading
 * one to a local file, uploading with an overwrite question, and the content type of a raw files
 * PUT. ServerFiles is the folder whose files the tests expect the server to serve, so expected
 * sizes and bytes are read from disk. ExpandedPackages waits for the three listed packages. Served
 * reads a file back through the files API to show what the server holds.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Files;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Packages;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Packages.Package;
using Xunit;

namespace Welravo.JalreTec.ManagementConsole.Tests
{
    public class PackagesTests
    {
        /// <summary>
        /// Resolved from the test assembly's base directory, so these tests depend on the output
        /// sitting four folders below the folder containing stubs.
        /// </summary>
        private static readonly string ServerFiles = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "../../../../stubs/EngineServer/data/files/packages"));

        private static PackagesScopeNode ExpandedPackages(StandInServer server)
        {
            var node = new PackagesScopeNode(server.NewServerData());
            SnapInHost.Expand(node);
            // Three packages are expected before any test goes on.
            Wait.Until(() => node.Children.Count == 3);
            return node;
        }

        private static PackageScopeNode Listed(PackagesScopeNode node, string fileName)
        {
            // Returns null when no package has that display name, which lets callers poll for a
            // new upload.
            return node.Children.Cast<PackageScopeNode>().FirstOrDefault(p => p.DisplayName == fileName);
        }

        private static byte[] Downloaded(PackageScopeNode package, int length)
        {
            // GetTempFileName creates an empty file. Deleting it leaves an unused name, so the
            // existence check only passes once the download writes.
            string path = Path.GetTempFileName();
            File.Delete(path);
            package.Download(path);
            // The first wait ends when the length reaches the expected size. The second ends when
            // a read no longer fails with an IOException, which covers a writer still holding the
            // file.
            Wait.Until(() => File.Exists(path) && new FileInfo(path).Length == length);
            Wait.Until(() => { try { File.ReadAllBytes(path); return true; } catch (IOException) { return false; } });
            return File.ReadAllBytes(path);
        }

        private static byte[] Served(StandInServer server, string path)
        {
            var get = new FilesGet(server.NewServerData(), path);
            // GetResponseSync blocks, so no event wait is needed before the whole body is copied
            // to memory.
            get.GetResponseSync();
            using (var stream = new MemoryStream())
            {
                get.Response.GetResponseStream().CopyTo(stream);
                return stream.ToArray();
            }
        }

        [Fact]
        public void PackagesAreListedWithTheirInfo()
        {
            using (var server = new StandInServer())
            {
                var node = ExpandedPackages(server);
                var info = SnapInHost.ShowView(node.Children[0]);
                Wait.Until(() => ConfigurationTests.Rows(info).Count > 0);

                Assert.Equal("packages/orders.pkg", node.Children[0].DisplayName);
                Assert.Equal(new[] { "1", "Order entry screens" }, node.Children[0].SubItemDisplayNames.Cast<string>());
                Assert.Equal("2.4.1", ConfigurationTests.Rows(info)["version"]);
                // The size row must equal the byte length of the file on disk.
                Assert.Equal(new FileInfo(Path.Combine(ServerFiles, "orders.pkg")).Length.ToString(), ConfigurationTests.Rows(info)["size"]);
            }
        }

        [Fact]
        public void DownloadSavesThePackageFileByteForByte()
        {
            using (var server = new StandInServer())
            {
                var expected = File.ReadAllBytes(Path.Combine(ServerFiles, "inventory.pkg"));

                Assert.Equal(expected, Downloaded(Listed(ExpandedPackages(server), "packages/inventory.pkg"), expected.Length));
            }
        }

        [Fact]
        public void UploadedFileIsListedAndUploadingItAgainAsksBeforeOverwriting()
        {
            using (var server = new StandInServer())
            {
                var node = ExpandedPackages(server);
                string asked = null;
                // Answering true lets the overwrite go ahead, and the recorded path shows whether
                // the question was asked at all.
                node.AskOverwrite = path => { asked = path; return true; };
                // The port in the name keeps concurrent runs from sharing one local file.
                string local = Path.Combine(Path.GetTempPath(), "upload_" + server.Port + ".pkg");
                File.WriteAllBytes(local, new byte[] { 1, 2, 3 });
                node.Upload(local);
                Wait.Until(() => Listed(node, "packages/" + Path.GetFileName(local)) != null);
                // The first upload of a new name asks nothing.
                Assert.Null(asked);

                File.WriteAllBytes(local, new byte[] { 4, 5, 6, 7 });
                node.Upload(local);
                Wait.Until(() => asked != null);
                Assert.Equal("packages/" + Path.GetFileName(local), asked);
                // Polled through the files API until the server holds the second upload's four
                // bytes.
                Wait.Until(() => Served(server, asked).SequenceEqual(new byte[] { 4, 5, 6, 7 }));
            }
        }

        [Fact]
        public void PutContentTypeReachesTheServer()
        {
            using (var server = new StandInServer())
            {
                var model = new RestApiModel(server.NewServerData());
                model.FilesPutSending += (s, e) => { };
                model.FilesHeadSending += (s, e) => { };
                bool put = false;
                FilesHeadEventArgs head = null;
                model.FilesPutReceived += (s, e) => put = e.IsOk;
                model.FilesHeadReceived += (s, e) => head = e;
                // The content type includes a charset parameter, to check that it is kept whole.
                model.FilesPutRequest("docs/note.txt", new byte[] { 65 }, "text/plain; charset=utf-8");
                Wait.Until(() => put);
                model.FilesHeadRequest("docs/note.txt");
                Wait.Until(() => head != null);

                // The HEAD answer returns the PUT's content type unchanged, so the server stored
                // it verbatim.
                Assert.Equal("text/plain; charset=utf-8", head.Response.ContentType);
            }
        }
    }
}
