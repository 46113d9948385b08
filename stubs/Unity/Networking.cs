// Stand-in for the Unity engine (UnityEngine.Networking and WWW): web requests done for real with the machine's HTTP
// client (http/https) or the file system (file://). The request runs on a worker thread; the coroutine that yields
// on it resumes on a later frame once it is done. WWWForm sends its fields urlencoded, or as multipart/form-data once
// it holds binary data, as Unity's does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }
        public bool isDone { get; internal set; }
        internal virtual void Received(byte[] bytes) { m_Data = bytes; }
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable flag is ignored in this stub, so the texture is always built the same way,
        /// unlike Unity, where passing false gives a texture whose pixels cannot be read from
        /// script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture { get; private set; }
        internal override void Received(byte[] bytes)
        {
            base.Received(bytes);
            texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
        }
        /// <summary>
        /// When the request's download handler is missing or of another type, this stub gives null
        /// through the "as" cast, unlike Unity, which throws.
        /// </summary>
        public static Texture2D GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerTexture)?.texture; }
    }
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_Path;
        public DownloadHandlerFile(string path) { m_Path = path; }
        public bool removeFileOnAbort { get; set; }
        internal override void Received(byte[] bytes)
        {
            base.Received(bytes);
            Directory.CreateDirectory(Path.GetDirectoryName(m_Path));
            File.WriteAllBytes(m_Path, bytes);
        }
    }
    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbHEAD = "HEAD", kHttpVerbDELETE = "DELETE";
        static readonly HttpClient s_Client = new HttpClient();
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get { return new Uri(url); } set { url = value.ToString(); } }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool chunkedTransfer { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        /// <summary>
        /// Only 0 before completion and 1 after are reported here, unlike Unity, which reports
        /// fractional progress while the transfer runs.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1f : 0f; } }
        public float uploadProgress { get { return isDone ? 1f : 0f; } }
        public ulong downloadedBytes { get { return (ulong)(downloadHandler?.data?.Length ?? 0); } }
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }
        public string GetResponseHeader(string name) { return m_ResponseHeaders.TryGetValue(name, out string v) ? v : null; }
        readonly Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWWTranscoder.URLEncode(postData ?? ""))) { contentType = "application/x-www-form-urlencoded" });
            return r;
        }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] });
        }
        public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call here returns the same operation and starts no new transfer, unlike
            // Unity, which throws when a request that was already sent is sent again.
            if (m_Operation != null) return m_Operation;
            m_Operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(Run);
            return m_Operation;
        }
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        async Task Run()
        {
            byte[] body = null; long code = 0; string err = null; bool network = false;
            try
            {
                if (url != null && (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) || Path.IsPathRooted(url)))
                {
                    string path = Path.IsPathRooted(url) ? url : Path.GetFullPath("/" + Uri.UnescapeDataString(url.Substring("file:".Length).TrimStart('/')));
                    if (File.Exists(path)) { body = File.ReadAllBytes(path); code = 0; }
                    else { err = "Cannot connect to destination host"; network = true; }
                }
                else
                {
                    var msg = new HttpRequestMessage(new HttpMethod(method), url);
                    if (uploadHandler != null && uploadHandler.data != null)
                    {
                        msg.Content = new ByteArrayContent(uploadHandler.data);
                        if (uploadHandler.contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                    }
                    foreach (var h in m_Headers)
                        if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) { msg.Content ??= new ByteArrayContent(new byte[0]); msg.Content.Headers.Remove(h.Key); msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                    // A timeout of zero or less falls back to 100 seconds here, unlike Unity,
                    // where zero means the request never times out.
                    using var cts = new System.Threading.CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : TimeSpan.FromSeconds(100));
                    using HttpResponseMessage resp = await s_Client.SendAsync(msg, cts.Token);
                    code = (long)resp.StatusCode;
                    foreach (var h in resp.Headers) m_ResponseHeaders[h.Key] = string.Join(",", h.Value);
                    foreach (var h in resp.Content.Headers) m_ResponseHeaders[h.Key] = string.Join(",", h.Value);
                    body = await resp.Content.ReadAsByteArrayAsync();
                    if (code >= 400) err = "HTTP/1.1 " + code + " " + resp.ReasonPhrase;
                }
            }
            catch (TaskCanceledException) { err = "Request timeout"; network = true; }
            catch (Exception e) { err = e is HttpRequestException ? "Cannot connect to destination host" : e.Message; network = true; }
            PlayerLoop.Post(() => Finish(body, code, err, network));
        }

        void Finish(byte[] body, long code, string err, bool network)
        {
            responseCode = code;
            error = err;
            isNetworkError = network;
            isHttpError = !network && code >= 400;
            result = network ? Result.ConnectionError : isHttpError ? Result.ProtocolError : Result.Success;
            if (body != null && downloadHandler != null && !network)
            {
                try { downloadHandler.Received(body); }
                catch (Exception e) { error = e.Message; result = Result.DataProcessingError; }
                downloadHandler.isDone = true;
            }
            isDone = true;
            m_Operation.Complete();
        }

        /// <summary>
        /// Abort does nothing in this stub, so the worker thread runs on and the request still
        /// completes with its real result, unlike Unity, which halts a request in progress.
        /// </summary>
        public void Abort() { }
        /// <summary>
        /// Dispose does nothing here, so the handlers are not disposed even when
        /// disposeDownloadHandlerOnDispose is true, unlike Unity, which releases them.
        /// </summary>
        public void Dispose() { }
        public static string EscapeURL(string s) { return WWWTranscoder.URLEncode(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
    }

    static class WWWTranscoder
    {
        public static string URLEncode(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
    }
}

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> m_Fields = new List<KeyValuePair<string, byte[]>>();
        /// <summary>The file name of each field added as binary data (null for a text field).</summary>
        readonly List<string> m_FileNames = new List<string>();
        /// <summary>As Unity's form: a form holding binary data is sent as multipart/form-data, else urlencoded.</summary>
        bool m_ContainsFiles;
        readonly string m_Boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N");
        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, Encoding.UTF8.GetBytes(value ?? ""))); m_FileNames.Add(null); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType = null)
        {
            m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0]));
            m_FileNames.Add(string.IsNullOrEmpty(fileName) ? "file.dat" : fileName);
            m_ContainsFiles = true;
        }
        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string> { { "Content-Type", m_ContainsFiles ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded" } };
            }
        }
        public byte[] data
        {
            get
            {
                if (m_ContainsFiles)
                {
                    var body = new System.IO.MemoryStream();
                    for (int i = 0; i < m_Fields.Count; i++)
                    {
                        string head = "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + m_Fields[i].Key + "\""
                            + (m_FileNames[i] != null ? "; filename=\"" + m_FileNames[i] + "\"\r\nContent-Type: application/octet-stream" : "") + "\r\n\r\n";
                        byte[] h = Encoding.UTF8.GetBytes(head);
                        body.Write(h, 0, h.Length);
                        body.Write(m_Fields[i].Value, 0, m_Fields[i].Value.Length);
                        body.Write(Encoding.ASCII.GetBytes("\r\n"), 0, 2);
                    }
                    byte[] end = Encoding.ASCII.GetBytes("--" + m_Boundary + "--\r\n");
                    body.Write(end, 0, end.Length);
                    return body.ToArray();
                }
                var sb = new StringBuilder();
                foreach (var f in m_Fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(f.Value)));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    /// <summary>The older web request: a GET (or a POST with a form), yielded on like an AsyncOperation.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest m_Request;
        public WWW(string url)
        {
            m_Request = Networking.UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }
        public WWW(string url, WWWForm form)
        {
            m_Request = Networking.UnityWebRequest.Post(url, form);
            m_Request.SendWebRequest();
        }
        public WWW(string url, byte[] postData)
        {
            m_Request = new Networking.UnityWebRequest(url, "POST", new Networking.DownloadHandlerBuffer(), new Networking.UploadHandlerRaw(postData));
            m_Request.SendWebRequest();
        }
        public override bool keepWaiting { get { return !m_Request.isDone; } }
        public bool isDone { get { return m_Request.isDone; } }
        public string url { get { return m_Request.url; } }
        public string error { get { return m_Request.isDone ? m_Request.error : null; } }
        public byte[] bytes { get { return m_Request.downloadHandler?.data ?? new byte[0]; } }
        public string text { get { return m_Request.downloadHandler?.text ?? ""; } }
        public float progress { get { return m_Request.isDone ? 1f : 0f; } }
        public float uploadProgress { get { return m_Request.uploadProgress; } }
        public static string EscapeURL(string s) { return Networking.UnityWebRequest.EscapeURL(s); }
        public int bytesDownloaded { get { return bytes.Length; } }
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public AudioClip GetAudioClip() { return GetAudioClip(true, false); }
        public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
        public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD, stream, AudioType.UNKNOWN); }
        /// <summary>A silent clip as long as the WAV data says (other formats: one second).</summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            byte[] b = bytes;
            int rate = 44100, channels = 1, samples = 44100;
            if (b.Length > 44 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF")
            {
                channels = BitConverter.ToInt16(b, 22); rate = BitConverter.ToInt32(b, 24);
                int bits = BitConverter.ToInt16(b, 34);
                samples = (b.Length - 44) / Math.Max(1, channels * bits / 8);
            }
            return AudioClip.Create(Path.GetFileNameWithoutExtension(url ?? ""), samples, Math.Max(1, channels), rate, stream);
        }
        public void Dispose() { }
    }
}
