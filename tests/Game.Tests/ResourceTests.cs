/*
 * Tests the resource loader's first start and hot update by running the host against a fresh copy
 * of the repository's assets whose Server folder each test fills. Each test builds its own asset
 * copy and data folder, then edits the bundled source.ulp, the download site's version files,
 * res_info listings and files. It then reads the host's output and the files left in the data
 * folder's persistent folder. ResInfo builds every listing, both the site's and the text the
 * persisted res_info is compared against, so their JSON must match exactly.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    /// <summary>The loader's resource package and hot update against the download site, through the host with a copy of
    /// the assets whose Server folder the test fills.</summary>
    [Collection("Player")]
    public class ResourceTests
    {
        /// <summary>
        /// Host command that runs until the login panel's button exists, so a run that reaches it
        /// has finished loading.
        /// </summary>
        const string Login = "until Canvas/LayerWindow/LoginPanel(Clone)/LoginBtn";
        /// <summary>The resource root the loader names, <c>base\resource\android</c>, as the site serves it.</summary>
        static readonly string Site = Path.Combine("Server", "base", "resource", "android");

        /// <summary>A copy of the repository's assets in a new folder.</summary>
        static string CopyAssets()
        {
            // Each call copies into a new data folder, so tests never share edited assets.
            string from = Path.Combine(Host.Root, "Assets"), to = Host.NewDataFolder();
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                // Keeps each file's path relative to Assets, so the copy has the same layout.
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // File.Copy without overwrite throws if the target exists, which the fresh folder
                // rules out.
                File.Copy(file, target);
            }
            return to;
        }

        /// <summary>
        /// Creates the parent folders first, since File.WriteAllText does not.
        /// </summary>
        static void Write(string path, string text) { Directory.CreateDirectory(Path.GetDirectoryName(path)); File.WriteAllText(path, text); }

        /// <summary>
        /// Lowercase hex of the UTF-8 bytes' MD5, 32 characters, the form the listings carry.
        /// </summary>
        static string Md5(string text) { return System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant(); }

        /// <summary>A res_info listing the files (relative path, content).</summary>
        static string ResInfo(string version, params (string path, string text)[] files)
        {
            // Entries are keyed by relative path, so a path given twice keeps only its last
            // content.
            var list = new JsonObject();
            // Size is the string's length, which equals the byte count for the ASCII texts used
            // here.
            foreach (var (path, text) in files)
                list[path] = new JsonObject { ["Name"] = Path.GetFileName(path), ["RelativePath"] = path, ["Size"] = text.Length, ["Md5"] = Md5(text) };
            // Compact JSON with Version before FileList; tests compare the persisted res_info to
            // this exact string, so the property order matters.
            return new JsonObject { ["Version"] = version, ["FileList"] = list }.ToJsonString();
        }

        /// <summary>
        /// Two small files under storage/extra that the listings and packages share.
        /// </summary>
        static readonly (string, string) A = ("storage/extra/a.txt", "first file"), B = ("storage/extra/b.txt", "second file");

        [Fact]
        public void AFirstStartWithoutALocalResInfoDownloadsTheResourcePackageAndUnpacksIt()
        {
            string assets = CopyAssets(), data = Host.NewDataFolder();
            // Deleting res_info from the bundled package is what makes the start count as a first
            // start.
            using (ZipArchive local = ZipFile.Open(Path.Combine(assets, "StreamingAssets", "source.ulp"), ZipArchiveMode.Update))
                local.GetEntry("res_info").Delete();
            // The package sits where the res_packge_info file points the loader.
            string package = Path.Combine(assets, Site, "res_1.zip");
            Directory.CreateDirectory(Path.GetDirectoryName(package));
            using (ZipArchive zip = ZipFile.Open(package, ZipArchiveMode.Create))
                foreach (var (path, text) in new[] { A, B, ("res_info", ResInfo("1", A, B)), ("storage/extra/pad.bin", new string('0', 4000)) })
                    using (var writer = new StreamWriter(zip.CreateEntry(path, CompressionLevel.NoCompression).Open())) writer.Write(text);
            // Runs after the archive's using block has closed it, so the Size written is the zip's
            // final length; Md5 is left empty.
            Write(Path.Combine(assets, Site, "res_packge_info"), "{\"Name\":\"res_1.zip\",\"Size\":" + new FileInfo(package).Length + ",\"Md5\":\"\"}");

            // Runs until the login button shows, then prints the screen tree.
            string output = Host.RunWith("--assets \"" + assets + "\"", data, Login, "screen");
            string persistent = Path.Combine(data, "persistent");
            // The site serves the Server folder under /files and logs each file it sends.
            Assert.Contains("file: /files/base/resource/android/res_1.zip", output);
            Assert.Equal("second file", File.ReadAllText(Path.Combine(persistent, "storage", "extra", "b.txt")));
            // The persisted res_info is the package's own listing, byte for byte.
            Assert.Equal(ResInfo("1", A, B), File.ReadAllText(Path.Combine(persistent, "res_info")));
            Assert.Equal("1", File.ReadAllText(Path.Combine(persistent, "version")));
            Assert.Contains("    LoginPanel(Clone)", output);
        }

        [Fact]
        public void AFirstStartWhoseResourcePackageIsMissingShowsTheDownloadError()
        {
            string assets = CopyAssets(), data = Host.NewDataFolder();
            using (ZipArchive local = ZipFile.Open(Path.Combine(assets, "StreamingAssets", "source.ulp"), ZipArchiveMode.Update))
                local.GetEntry("res_info").Delete();
            // Names a package that the site does not have, so its download fails.
            Write(Path.Combine(assets, Site, "res_packge_info"), "{\"Name\":\"res_1.zip\",\"Size\":100,\"Md5\":\"\"}");

            // Stops as soon as the loading panel shows the download error text.
            string output = Host.RunWith("--assets \"" + assets + "\"", data, "until Canvas/MobileLoadingPanel(Clone)/InfomationText: 资源包下载出错", "screen");
            Assert.Contains("InfomationText: 资源包下载出错", output);
            // The failure must be shown on the panel, not thrown.
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AFirstStartWithoutTheBundledPackageAsksForThePackageVersionAndShowsWhenThatFails()
        {
            string assets = CopyAssets(), data = Host.NewDataFolder();
            // With no bundled package and no package version on the site, the loader's version
            // request is what fails.
            File.Delete(Path.Combine(assets, "StreamingAssets", "source.ulp"));
            File.Delete(Path.Combine(assets, "Server", "sample_channel", "package", "android", "version"));

            string output = Host.RunWith("--assets \"" + assets + "\"", data, "until Canvas/MobileLoadingPanel(Clone)/InfomationText: 请求远程版本信息失败", "screen");
            Assert.Contains("InfomationText: 请求远程版本信息失败", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AStartWhoseResourceVersionCannotBeFetchedShowsTheFailure()
        {
            string assets = CopyAssets(), data = Host.NewDataFolder();
            // The bundled package stays, so only the resource version request fails.
            File.Delete(Path.Combine(assets, "Server", "sample_channel", "resource", "android", "version"));

            string output = Host.RunWith("--assets \"" + assets + "\"", data, "until Canvas/MobileLoadingPanel(Clone)/InfomationText: 请求远程版本信息失败", "screen");
            Assert.Contains("InfomationText: 请求远程版本信息失败", output);
            // Loading stops at the failure and never reaches login.
            Assert.DoesNotContain("LoginPanel", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ALaterStartWithANewerResourceVersionDownloadsJustTheChangedFilesAndWritesTheVersion()
        {
            string assets = CopyAssets(), data = Host.NewDataFolder();
            string persistent = Path.Combine(data, "persistent");
            // Stands in for an earlier install: the bundled package unpacked, then A, B and a
            // version 1 res_info written over it.
            ZipFile.ExtractToDirectory(Path.Combine(assets, "StreamingAssets", "source.ulp"), persistent);
            foreach (var (path, text) in new[] { A, B, ("res_info", ResInfo("1", A, B)) }) Write(Path.Combine(persistent, path), text);
            var changed = ("storage/extra/b.txt", "second file, changed");
            var added = ("storage/extra/c.txt", "third file");
            // The channel's resource version, 2, is newer than the local 1, so an update runs from
            // Site/2.
            Write(Path.Combine(assets, "Server", "sample_channel", "resource", "android", "version"), "2");
            Write(Path.Combine(assets, Site, "2", "res_info"), ResInfo("2", A, changed, added));
            // A keeps its content and MD5, B changes and C is new; only B and C should be fetched.
            foreach (var (path, text) in new[] { A, changed, added }) Write(Path.Combine(assets, Site, "2", path), text);

            string output = Host.RunWith("--assets \"" + assets + "\"", data, Login);
            Assert.Contains("file: /files/base/resource/android/2/storage/extra/b.txt", output);
            Assert.Contains("file: /files/base/resource/android/2/storage/extra/c.txt", output);
            // A's MD5 matches the local listing, so it is not downloaded.
            Assert.DoesNotContain("/2/storage/extra/a.txt", output);
            Assert.Equal("second file, changed", File.ReadAllText(Path.Combine(persistent, "storage", "extra", "b.txt")));
            Assert.Equal("third file", File.ReadAllText(Path.Combine(persistent, "storage", "extra", "c.txt")));
            Assert.Equal("2", File.ReadAllText(Path.Combine(persistent, "version")));
            Assert.Equal(ResInfo("2", A, changed, added), File.ReadAllText(Path.Combine(persistent, "res_info")));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ALaterStartWhoseResInfoListsNoFilesDownloadsEveryFileOfTheNewerVersion()
        {
            string assets = CopyAssets(), data = Host.NewDataFolder();
            string persistent = Path.Combine(data, "persistent");
            ZipFile.ExtractToDirectory(Path.Combine(assets, "StreamingAssets", "source.ulp"), persistent);
            // A local res_info with a version but no FileList leaves nothing to compare, so every
            // listed file counts as changed.
            Write(Path.Combine(persistent, "res_info"), "{\"Version\":\"1\"}");
            Write(Path.Combine(assets, "Server", "sample_channel", "resource", "android", "version"), "2");
            Write(Path.Combine(assets, Site, "2", "res_info"), ResInfo("2", A, B));
            foreach (var (path, text) in new[] { A, B }) Write(Path.Combine(assets, Site, "2", path), text);

            string output = Host.RunWith("--assets \"" + assets + "\"", data, Login);
            Assert.Equal("first file", File.ReadAllText(Path.Combine(persistent, "storage", "extra", "a.txt")));
            Assert.Equal("second file", File.ReadAllText(Path.Combine(persistent, "storage", "extra", "b.txt")));
            Assert.Equal(ResInfo("2", A, B), File.ReadAllText(Path.Combine(persistent, "res_info")));
            Assert.DoesNotContain("Exception", output);
        }
    }
}
