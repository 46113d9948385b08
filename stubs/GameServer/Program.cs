// Stand-in of the game's server (not rebuilt). Starts GameServer on 127.0.0.1 and runs it until the process is killed
// (Ctrl+C, SIGTERM) or its standard input closes.
//   dotnet run --project stubs/GameServer -- [--port 18090] [--data <folder>] [--files <folder>] [--ignore-stdin]
//   --port   TCP port on 127.0.0.1 (default 18090; 0 picks a free one)
//   --data   folder of accounts.json (default: <temp>/GameServerStub)
//   --files  folder served under /files/ (default: Assets/Server of the repository, the folder holding Game.csproj
//            found by walking up from the binary)
//   --ignore-stdin  keep running when standard input closes (for starting it in the background)
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServerStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 18090;
            string data = null;
            string files = null;
            bool ignoreStdin = false;
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                string Next()
                {
                    if (i + 1 >= args.Length) throw new ArgumentException(a + " needs a value");
                    return args[++i];
                }
                switch (a)
                {
                    case "--port": port = int.Parse(Next()); break;
                    case "--data": data = Next(); break;
                    case "--files": files = Next(); break;
                    case "--ignore-stdin": ignoreStdin = true; break;
                    case "-h":
                    case "--help":
                        Console.WriteLine("GameServer [--port 18090] [--data <folder>] [--files <folder>] [--ignore-stdin]");
                        return 0;
                    default:
                        Console.Error.WriteLine("unknown argument: " + a);
                        return 2;
                }
            }
            data ??= Path.Combine(Path.GetTempPath(), "GameServerStub");
            files ??= DefaultFilesDir();

            var server = new GameServer(port, data, files);
            server.Start();

            var done = new ManualResetEventSlim(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                done.Set();
            };
            using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, ctx =>
            {
                ctx.Cancel = true;
                done.Set();
            });
            if (!ignoreStdin)
            {
                var reader = new Thread(() =>
                {
                    try
                    {
                        while (Console.In.ReadLine() != null)
                        {
                        }
                    }
                    catch (Exception)
                    {
                    }
                    done.Set();
                }) {IsBackground = true, Name = "stdin watcher"};
                reader.Start();
            }
            done.Wait();
            server.Stop();
            return 0;
        }

        /// <summary>Assets/Server of the repository: the first folder holding Game.csproj above the binary.</summary>
        public static string DefaultFilesDir()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Game.csproj")))
                {
                    return Path.Combine(dir.FullName, "Assets", "Server");
                }
                dir = dir.Parent;
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Server");
        }
    }
}
