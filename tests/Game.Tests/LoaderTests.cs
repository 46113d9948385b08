/*
 * Starts a test app with Apps and checks the two loader paths. GameResourcesLoader picks a loader
 * by each UI entry's location byte. HttpLoader fetches from a local TCP listener that answers with
 * one raw HTTP reply. Callbacks store the loader, and frames are then pumped so the callback has
 * run before the asserts.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UgcCore.Interfaces;
using UgcCore.Loader;
using UgcCore.ResourcesCore;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Player")]
    public class LoaderTests
    {
        // 0 reads Resources a frame later, 1 the block bundle, 3 the editor-only local prefab (nothing in a player);
        // unknown ids and locations never call back.
        [Theory]
        [InlineData(5, 0, "ui/panel", null, "panel")]
        [InlineData(5, 1, "b1", null, "b1")]
        [InlineData(5, 0, "ui/none", "can not load resources from path:ui/none", null)]
        [InlineData(5, 3, "ui/panel", null, null)]
        [InlineData(5, 9, "ui/panel", "no call", null)]
        [InlineData(6, 0, "ui/panel", "no call", null)]
        public void GameResourcesLoadsEachLocationThroughItsLoader(int id, byte location, string path, string error, string loaded)
        {
            // Resets app state so config entries and loaded objects from one case don't carry into
            // the next.
            Apps.Reset();
            using var roots = new TempRoots();
            roots.Resource("ui/panel", Apps.Prefab("panel"));
            Apps.Write(Path.Combine(roots.Dir, "block", "block_root", "b1.prefab"), Apps.Prefab("b1"));
            var config = Apps.Config();
            config.GameResourceConfigData.PackageRootPath = roots.Dir;
            // Only id 5 is configured. The theory varies its location and path, and asks for id 6
            // once, which stays unconfigured.
            config.GameResourceConfigData.UiResourceData[5] = new UIResourceItemData { Id = 5, Location = location, Path = path };
            var app = Apps.Start(config);
            ILoader result = null;

            // The 42 passed here must come back unchanged as the loader's LoaderParams.
            app.GetGameResourcesLoader().LoadUISource(id, l => result = l, 42);
            // Three frames are enough for location 0's one-frame delay before the checks.
            Apps.Run(3);

            Assert.Equal(error, result == null ? "no call" : result.ErrorMessage);
            Assert.Equal(loaded, (result?.GetLoadedResource() as GameObject)?.name);
            if (result != null) Assert.Equal(new object[] { 42 }, result.LoaderParams);
            // Location 3 joins the prefab root with the configured path plus ".prefab".
            if (location == 3) Assert.Equal(Path.Combine("Assets/res/prefab", "ui/panel.prefab"), result.SourcePath);
        }

        // Only a network error sets ErrorMessage; a reply other than 200 gives neither data nor error.
        [Theory]
        [InlineData(200, null, 5)]
        [InlineData(404, null, -1)]
        [InlineData(0, "Cannot connect to destination host", -1)]
        public void HttpLoaderCallsBackWithTheBodyOnlyFor200(int status, string error, int length)
        {
            Apps.Reset();
            var executor = Apps.Start().GetCoroutineExecutor();
            // Port 0 asks the system for a free loopback port, which is read back on the next
            // line.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Status 0 stops the listener before the request, so the connection is refused and the
            // loader reports a network error.
            if (status == 0) listener.Stop();
            else Task.Run(() =>
            {
                using TcpClient client = listener.AcceptTcpClient();
                using NetworkStream stream = client.GetStream();
                // Reads the request once without parsing it, then answers whatever came in.
                stream.Read(new byte[4096], 0, 4096);
                // A fixed 5-byte body "hello" with Connection: close, so a 200 reply yields 5
                // bytes.
                byte[] reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " X\r\nContent-Length: 5\r\nConnection: close\r\n\r\nhello");
                stream.Write(reply, 0, reply.Length);
            });
            ILoader result = null;

            new HttpLoader("http://127.0.0.1:" + port + "/x", executor, l => result = l).Load();
            Apps.RunUntil(() => result != null);
            listener.Stop();

            Assert.Equal(error, result.ErrorMessage);
            // A 200 reply delivers a list whose first item is the body bytes; -1 stands for no
            // such list.
            Assert.Equal(length, result.GetLoadedResource() is List<object> list ? ((byte[])list[0]).Length : -1);
        }
    }
}
