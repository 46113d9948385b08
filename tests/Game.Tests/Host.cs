using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using GameServerStub;

namespace Game.Tests
{
    /// <summary>Runs the game as the README starts it: the host program in its own process, fed lines of input.</summary>
    static class Host
    {
        public static string Root
        {
            get
            {
                for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
                    if (File.Exists(Path.Combine(dir, "Game.csproj"))) return dir;
                throw new InvalidOperationException("repository not found");
            }
        }

        public static string NewDataFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>What the server stand-in answers for each page of its download site that the run opened (its OpenURL lines).</summary>
        public static int[] OpenedPages(string output)
        {
            var server = new GameServer(0, Path.Combine(NewDataFolder(), "server"), Path.Combine(Root, "Assets", "Server")) { Log = TextWriter.Null };
            server.Start();
            try
            {
                using (var http = new HttpClient())
                    return output.Split('\n').Where(l => l.StartsWith("OpenURL: http://127.0.0.1:18090/files/"))
                        .Select(l => (int)http.GetAsync(l.Substring(9).Trim().Replace(":18090/", ":" + server.Port + "/")).Result.StatusCode).ToArray();
            }
            finally { server.Stop(); }
        }

        /// <summary>Starts the host on a data folder, writes the input lines, and returns everything it printed.</summary>
        public static string Run(string dataFolder, params string[] input) { return RunWith("", dataFolder, input); }

        /// <summary>Run, with more of the host's options (e.g. --assets).</summary>
        public static string RunWith(string options, string dataFolder, params string[] input)
        {
            string configuration = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
            string player = Path.Combine(Root, "stubs", "UnityPlayer", "bin", configuration, "net10.0", "UnityPlayer.dll");
            var start = new ProcessStartInfo("dotnet", "\"" + player + "\" --fast --data \"" + dataFolder + "\" " + options)
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
            };
            using (Process p = Process.Start(start))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                var errors = p.StandardError.ReadToEndAsync();
                foreach (string line in input.Concat(new[] { "quit" })) p.StandardInput.WriteLine(line);
                p.StandardInput.Close();
                if (!p.WaitForExit(120000)) { p.Kill(true); throw new TimeoutException("the host did not quit:\n" + output.Result); }
                return output.Result + errors.Result;
            }
        }
    }
}
