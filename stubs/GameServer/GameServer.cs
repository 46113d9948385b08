// Stand-in of the game's server (not rebuilt): answers on 127.0.0.1 what the client asks, computed from its requests
// and from what it keeps. Routes, fitted to how the client joins its URLs (GameConfigData in
// 003_Script/src/Script/Manager/Config/DataConfigManager.cs, with GameUrl "http://127.0.0.1:<port>/app/" and the
// download/version URLs "http://127.0.0.1:<port>/files/"):
//   POST /app/client;jsessionid=<id>   the JSON command channel (NetManager.SendOneMessage): body {cmd, message},
//                                      reply {cmd, errCode, err, message}
//   GET|HEAD /files/<path>             static files of the resource download site, from the files folder
//                                      (version files, packages, downloads, the help pages; a folder's page is its
//                                      index.txt); 404 when missing
//   GET|HEAD /files/upload/<path>      the files players uploaded, from <data folder>/upload (OnlineLevelCommands.cs)
//   GET /app/game/..., POST (multipart) /app/game/addEditGame, /app/res/addEditMusic
//                                      the level requests outside the command channel (OnlineLevelCommands.cs)
//   POST (multipart) /app/res/addPlayerShopResource, GET /app/res/download  the player shop's (PlayerShopCommands.cs)
//   anything else                      logged and answered 404 with {errCode: CMD_EXCEPTION}, so it is visible
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>Portrait id a new player starts with (RoleData.icon; the portrait_data table is keyed by int ids).</summary>
        public static string NewPlayerIcon = "1";

        /// <summary>Role image a new player starts with; RoleData.GetRoleImg maps "1" to the default role 510000.</summary>
        public static string NewPlayerRoleImg = "1";

        /// <summary>Seconds reported in a verification-code reply ("expire"); the client counts it down before it lets
        /// the player ask again.</summary>
        public const int CodeResendSeconds = 60;

        /// <summary>How long a verification code stays valid.</summary>
        public static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(10);

        private readonly object _lock = new object();
        private readonly AccountStore _store;
        private readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>(StringComparer.Ordinal);
        private readonly Dictionary<string, IssuedCode> _codes = new Dictionary<string, IssuedCode>(StringComparer.Ordinal);
        private HttpListener _listener;
        private Task _acceptLoop;
        private int _serving;

        public int Port { get; private set; }
        public string DataDir { get; }
        public string FilesDir { get; }

        /// <summary>Where the log lines go (verification codes among them); standard output by default.</summary>
        public TextWriter Log { get; set; } = Console.Out;

        /// <summary>The address the server answers on, e.g. "http://127.0.0.1:18090/".</summary>
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";

        private class Session
        {
            public long AccId;
            public string Token;
            public DateTime CreatedUtc;
        }

        private class IssuedCode
        {
            public string Code;
            public DateTime ExpiresUtc;
        }

        /// <param name="port">TCP port on 127.0.0.1; 0 picks a free one (read it back from Port after Start).</param>
        /// <param name="dataDir">Folder of accounts.json; created if missing.</param>
        /// <param name="filesDir">Folder served under /files/.</param>
        public GameServer(int port, string dataDir, string filesDir)
        {
            Port = port;
            DataDir = Path.GetFullPath(dataDir);
            FilesDir = Path.GetFullPath(filesDir);
            _store = new AccountStore(DataDir);
        }

        public void Start()
        {
            if (_listener != null)
            {
                return;
            }
            if (Port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint) probe.LocalEndpoint).Port;
                probe.Stop();
            }
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            WriteLog("listening on " + BaseUrl + " (data: " + _store.FilePath + ", files: " + FilesDir + ")");
            var listener = _listener;
            _acceptLoop = Task.Run(() => AcceptLoop(listener));
        }

        public void Stop()
        {
            var listener = Interlocked.Exchange(ref _listener, null);
            if (listener == null)
            {
                return;
            }
            // The requests being answered finish first: closing the listener disposes their responses. One taken
            // after this point sees _listener cleared and is dropped (AcceptLoop).
            SpinWait.SpinUntil(() => Volatile.Read(ref _serving) == 0, 2000);
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            try
            {
                _acceptLoop?.Wait(2000);
            }
            catch (AggregateException)
            {
            }
            WriteLog("stopped");
        }

        /// <summary>The verification code last issued for a phone number or e-mail address and still valid, or null.</summary>
        public string GetVerificationCode(string phoneOrEmail)
        {
            lock (_lock)
            {
                foreach (var key in new[] {"phone:" + phoneOrEmail, "email:" + NormalizeEmail(phoneOrEmail)})
                {
                    if (_codes.TryGetValue(key, out var issued) && issued.ExpiresUtc > DateTime.UtcNow)
                    {
                        return issued.Code;
                    }
                }
                return null;
            }
        }

        private async Task AcceptLoop(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // HttpListenerException / ObjectDisposedException once Stop has been called.
                    if (!listener.IsListening) break;
                    continue;
                }
                Interlocked.Increment(ref _serving);
                if (Volatile.Read(ref _listener) != listener)
                {
                    Interlocked.Decrement(ref _serving);
                    WriteLog("stopping: dropped " + context.Request.HttpMethod + " " + context.Request.RawUrl);
                    break;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                Route(context);
            }
            catch (Exception e)
            {
                WriteLog("error serving " + context.Request.HttpMethod + " " + context.Request.RawUrl + ": " + e);
                try
                {
                    WriteBytes(context.Response, 500, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("internal error"));
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                Interlocked.Decrement(ref _serving);
            }
        }

        private void Route(HttpListenerContext context)
        {
            var request = context.Request;
            string raw = request.RawUrl ?? "/";
            string query = "";
            int q = raw.IndexOf('?');
            if (q >= 0)
            {
                query = raw.Substring(q + 1);
                raw = raw.Substring(0, q);
            }
            // SendGetRequest joins "<GameUrl>" + "/game/...", and a path join may put in '\': fold both.
            string path = raw.Replace('\\', '/');
            path = path.Replace("%5C", "/").Replace("%5c", "/");
            while (path.Contains("//"))
            {
                path = path.Replace("//", "/");
            }
            // Matrix parameters (";jsessionid=...") sit on the path segment they follow.
            string sessionId = GetMatrixParam(ref path, "jsessionid") ?? GetQueryParam(query, "jsessionid");

            if (path == "/app/client")
            {
                if (request.HttpMethod != "POST")
                {
                    WriteBytes(context.Response, 405, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("POST only"));
                    return;
                }
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                string reply = HandleCommand(body, sessionId);
                WriteBytes(context.Response, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(reply));
                return;
            }

            if (path.StartsWith("/files/upload/", StringComparison.Ordinal) &&
                (request.HttpMethod == "GET" || request.HttpMethod == "HEAD"))
            {
                ServeFile(context, path.Substring("/files/upload/".Length), Online.UploadDir);
                return;
            }

            if (path.StartsWith("/files/", StringComparison.Ordinal) &&
                (request.HttpMethod == "GET" || request.HttpMethod == "HEAD"))
            {
                ServeFile(context, path.Substring("/files/".Length), FilesDir);
                return;
            }

            if (request.HttpMethod == "GET" && ServeAdventureGet(context, path, query, sessionId))
            {
                return;
            }

            if (ServePlayerShop(context, path, query, sessionId))
            {
                return;
            }

            if (RouteSession(context, path, query))
            {
                return;
            }

            if (path.StartsWith("/app/game/", StringComparison.Ordinal) || path.StartsWith("/app/res/", StringComparison.Ordinal))
            {
                ServeLevelRequest(context, path.Substring("/app".Length), query, sessionId);
                return;
            }

            WriteLog("unhandled request: " + request.HttpMethod + " " + request.RawUrl);
            var error = new JsonObject
            {
                ["cmd"] = 0,
                ["errCode"] = ErrorCode.CMD_EXCEPTION,
                ["err"] = "the stand-in server has no route for " + request.HttpMethod + " " + path,
                ["message"] = null,
            };
            WriteBytes(context.Response, 404, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(error.ToJsonString(WireJson)));
        }

        private void ServeFile(HttpListenerContext context, string relative, string filesDir)
        {
            string decoded = Uri.UnescapeDataString(relative).Replace('\\', '/');
            var parts = new List<string>();
            foreach (var part in decoded.Split('/'))
            {
                if (part.Length == 0 || part == ".") continue;
                if (part == ".." || part.IndexOf('\0') >= 0)
                {
                    WriteLog("file request refused: " + relative);
                    WriteBytes(context.Response, 404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("not found"));
                    return;
                }
                parts.Add(part);
            }
            string full = Path.GetFullPath(Path.Combine(filesDir, Path.Combine(parts.ToArray())));
            if (Directory.Exists(full)) full = Path.Combine(full, "index.txt"); // a folder's page, as a site's index
            string root = filesDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? filesDir : filesDir + Path.DirectorySeparatorChar;
            if (parts.Count == 0 || !full.StartsWith(root, StringComparison.Ordinal) || !File.Exists(full))
            {
                WriteLog("file not found: /files/" + decoded);
                WriteBytes(context.Response, 404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("not found"));
                return;
            }
            byte[] bytes = File.ReadAllBytes(full);
            WriteLog("file: /files/" + decoded + " (" + bytes.Length + " bytes)");
            if (context.Request.HttpMethod == "HEAD")
            {
                context.Response.StatusCode = 200;
                context.Response.ContentType = ContentTypeOf(full);
                context.Response.ContentLength64 = bytes.Length;
                context.Response.Close();
                return;
            }
            WriteBytes(context.Response, 200, ContentTypeOf(full), bytes);
        }

        private static string ContentTypeOf(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json": return "application/json; charset=utf-8";
                case ".txt": return "text/plain; charset=utf-8";
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case "":
                    return "text/plain; charset=utf-8"; // e.g. the "version" files: a bare number
                default: return "application/octet-stream";
            }
        }

        private static void WriteBytes(HttpListenerResponse response, int status, string contentType, byte[] bytes)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
            response.Close();
        }

        /// <summary>Removes ";name=value" from the path and returns value (null when absent).</summary>
        private static string GetMatrixParam(ref string path, string name)
        {
            string found = null;
            var segments = path.Split('/');
            for (int i = 0; i < segments.Length; i++)
            {
                var pieces = segments[i].Split(';');
                for (int k = 1; k < pieces.Length; k++)
                {
                    int eq = pieces[k].IndexOf('=');
                    string key = eq >= 0 ? pieces[k].Substring(0, eq) : pieces[k];
                    if (string.Equals(key, name, StringComparison.OrdinalIgnoreCase))
                    {
                        found = eq >= 0 ? Uri.UnescapeDataString(pieces[k].Substring(eq + 1)) : "";
                    }
                }
                segments[i] = pieces[0];
            }
            path = string.Join("/", segments);
            return found;
        }

        private static string GetQueryParam(string query, string name)
        {
            foreach (var pair in query.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && string.Equals(pair.Substring(0, eq), name, StringComparison.OrdinalIgnoreCase))
                {
                    return Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
            }
            return null;
        }

        private void WriteLog(string line)
        {
            var log = Log;
            if (log == null) return;
            lock (log)
            {
                log.WriteLine("[GameServer " + DateTime.Now.ToString("HH:mm:ss.fff") + "] " + line);
                log.Flush();
            }
        }

        private static string NewId(int bytes)
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes));
        }
    }
}
