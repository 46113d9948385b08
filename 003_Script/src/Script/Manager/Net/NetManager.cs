/*
 * Sends JSON command requests to the game server and routes each reply to the handler registered
 * for its command id. SendCmdRequest either posts a message at once or queues it, so queued
 * messages go out one at a time. Each POST runs on its own thread, which parks the response body
 * or exception text in lock-guarded lists. OnCheckReceiveData, hooked to the timer's update tick
 * in OnGameLoaded, drains those lists, dispatches replies through ReceiveMessage and advances the
 * queue. Plain GETs, uploads and downloads bypass the queue and run as coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.GZip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Module.Account;
using UgcCore.TimerCore;
using UgcCore.DataCore;
using UgcCore.Interfaces;
using UnityEngine;
using UnityEngine.Networking;
using Application = UnityEngine.Application;
using Timer = UgcCore.TimerCore.Timer;

namespace Script.Manager.Net
{
    public class NetManager : ManagerBase
    {
        public static NetManager GetInstance(){
            return _instance;
        }

        public event Action NetworkUnavailableEvent;
        public event Action UserSessionNullEvent;
        public event Action NetworkSendErrorEvent;
        public event Action ReceiveDataErrorEvent;

        public event Action NetworkSendEvent;
        public event Action NetworkReceiveEvent;

        public bool IsDataNetDownload{ get;
            private set; }

        private static readonly NetManager _instance = new NetManager();

        /// <summary>
        /// One handler per command id; replies whose cmd has no entry here are reported as receive
        /// errors.
        /// </summary>
        private readonly Dictionary<CmdId, INetCallbackHandler> _callbackHandlerDictionary =
            new Dictionary<CmdId, INetCallbackHandler>();

        /// <summary>
        /// Holds only messages whose IsHandleNetEvent is true, and the head is the one on the wire.
        /// Apart from ClearQueue and OnQuit, the head leaves when a queued reply is dispatched, or
        /// when a send error is drained while no queued message is current.
        /// </summary>
        private readonly Queue<RequestMessage> _sendMessageQueue = new Queue<RequestMessage>();
        private readonly List<string> _receiveJsonCache = new List<string>();
        /// <summary>
        /// Parallel to _receiveJsonCache and guarded by the same lock; true when the reply belongs
        /// to a queued message.
        /// </summary>
        private readonly List<bool> _receiveQueuedCache = new List<bool>();
        /// <summary>
        /// Only the count of entries matters: each entry is removed unread and triggers one error
        /// pass.
        /// </summary>
        private readonly List<string> _processSendErrorCache = new List<string>();
        private readonly CookieContainer _cookieContainer = new CookieContainer();

        private NetManager()
        {
        }

        private ICoroutineExecutor _netController;

        private bool _hasQuit;

        /// <summary>
        /// The message that every event check refers to. It is either the queue head while that
        /// head is in flight, or the last message refused while offline, which ReSend retries.
        /// </summary>
        private RequestMessage _currentMessage;


        /// <summary>
        /// The coroutine executor has to be fetched here before any GET, upload or download can
        /// start. The update hook starts the polling that delivers every reply.
        /// </summary>
        protected override void OnGameLoaded(){
            base.OnGameLoaded();
            NetError.Init();
            _netController = _gameApplication.GetCoroutineExecutor();
            _gameApplication.ApplicationQuitEvent += OnQuit;
            Timer.AddUpdateEvent(OnCheckReceiveData);
            // ServicePointManager's callback is process-wide, so it covers every HttpWebRequest,
            // including the ones in SendCmdRequestAsync.
            ServicePointManager.ServerCertificateValidationCallback = CertificateValidationCallback;
        }

        /// <summary>
        /// Accepts at once when there are no policy errors, and rejects name mismatches and missing
        /// certificates. For chain problems it rebuilds the chain under the policy below.
        /// </summary>
        public bool CertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain,
            SslPolicyErrors sslPolicyErrors){
            if (sslPolicyErrors == SslPolicyErrors.None){
                return true;
            }

            if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch |
                                    SslPolicyErrors.RemoteCertificateNotAvailable)) != 0){
                return false;
            }

            // Any status other than NoError forces a rebuild with online revocation checking, which
            // can block the send thread for up to a minute.
            foreach (var chainStatus in chain.ChainStatus){
                if (chainStatus.Status != X509ChainStatusFlags.NoError){
                    // 修改验证机构方式为联机
                    chain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                    //设置超时时间为1分钟
                    chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                    // Build runs once for each failing status entry. The first failed rebuild
                    // rejects the certificate; acceptance needs every rebuild to succeed.
                    var chainIsValid = chain.Build((X509Certificate2) certificate);
                    if (chainIsValid == false){
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// _hasQuit makes repeated quit events do nothing. The logout is posted only if it became
        /// the head or went out directly; the clearing that follows drops it otherwise.
        /// </summary>
        private void OnQuit(){
            if (_hasQuit){
                return;
            }

            LogoutMessage logoutMessage = new LogoutMessage();
            SendCmdRequest(logoutMessage);
            _currentMessage = null;
            _sendMessageQueue.Clear();
            _hasQuit = true;
        }

        public bool HasMessageInQueue(){
            return _sendMessageQueue.Count > 0;
        }

        /// <summary>
        /// Replies to messages already posted still arrive and reach their handlers. With no
        /// current message, though, no network events fire and the queue does not advance.
        /// </summary>
        public void ClearQueue(){
            _currentMessage = null;
            _sendMessageQueue.Clear();
        }

        /// <summary>
        /// A non-empty queue means the head survived a send error, so it is posted again directly
        /// without re-enqueueing. Otherwise the message refused while offline goes back through
        /// SendCmdRequest.
        /// </summary>
        public void ReSend(){
            if (_sendMessageQueue.Count > 0){
                _currentMessage = _sendMessageQueue.Peek();
                SendOneMessage(_currentMessage);
            }
            else if (_currentMessage != null){
                SendCmdRequest(_currentMessage);
            }
        }

        public bool IsNetWorkAvailable(){
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public bool IsDataNetwork(){
            return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        }

        public void RegisterHandler(INetCallbackHandler handler){
            if (handler == null){
                return;
            }

            if (!_callbackHandlerDictionary.ContainsKey(handler.GetCmdId())){
                _callbackHandlerDictionary.Add(handler.GetCmdId(), handler);
                return;
            }

            _callbackHandlerDictionary[handler.GetCmdId()] = handler;
        }

        public void RemoveHandler(CmdId cmdId){
            if (_callbackHandlerDictionary.ContainsKey(cmdId)){
                _callbackHandlerDictionary.Remove(cmdId);
            }
        }

        /// <summary>
        /// Returns false and raises NetworkUnavailableEvent when offline. Otherwise it starts a
        /// coroutine GET whose callback receives the finished request, whether it succeeded or
        /// failed.
        /// </summary>
        public bool SendGetRequest(string relativePath, Dictionary<string, string> urlParams = null,
                                   Action<UnityWebRequest> callback = null){
            if (!IsNetWorkAvailable()){
                if (NetworkUnavailableEvent != null){
                    NetworkUnavailableEvent();
                }

                return false;
            }

            string jsession = GetModule<AccountModule>().GetJSession();
            string urlParamString = "?parentId=1";
            if (urlParams != null){
                foreach (var urlParam in urlParams){
                    urlParamString = urlParamString + "&" + urlParam.Key + "=" + urlParam.Value;
                }
            }

            // With relativePath "rank", session S and urlParams {page: 2}, the path becomes
            // rank;jsessionid=S?parentId=1&page=2; keys and values are joined as given.
            string url = GameConfigData.GetGameServer(relativePath + ";jsessionid=" + jsession + urlParamString);

            _netController.StartCoroutine(StartRequest(url, callback));

            return true;
        }

        IEnumerator StartRequest(string url, Action<UnityWebRequest> callback){
            UnityWebRequest request = UnityWebRequest.Get(url);
            request.method = "GET";
            yield return request.SendWebRequest();
            if (callback != null){
                callback(request);
            }
        }


        /// <summary>
        /// Offline, the message is kept for ReSend and false is returned without queueing it.
        /// Messages whose IsHandleNetEvent is false are posted at once. Others join the queue and
        /// are posted only when they are its sole entry; if no message is current, the head is
        /// posted instead.
        /// </summary>
        public bool SendCmdRequest(RequestMessage messageData){
            if (!IsNetWorkAvailable()){
                if (messageData.IsHandleNetEvent()){
                    if (NetworkUnavailableEvent != null){
                        NetworkUnavailableEvent();
                    }
                }

                _currentMessage = messageData;
                return false;
            }

            if (!messageData.IsHandleNetEvent()){
                SendOneMessage(messageData);
                return true;
            }

            // The check runs before the enqueue, so the queue can reach 31 entries: with 30 queued
            // the add succeeds, and the next call throws.
            if (_sendMessageQueue.Count > 30){
                throw new Exception("add to send message queue overflow");
            }

            _sendMessageQueue.Enqueue(messageData);
            if (_sendMessageQueue.Count == 1){
                _currentMessage = messageData;
                SendOneMessage(messageData);
            }
            else if (_currentMessage == null){
                _currentMessage = _sendMessageQueue.Peek();
                SendOneMessage(_sendMessageQueue.Peek());
            }

            return true;
        }

        /// <summary>
        /// Drops the answered head and posts the next one, or clears _currentMessage when the queue
        /// empties.
        /// </summary>
        private void SendNextCmdRequest(){
            _sendMessageQueue.Dequeue();
            if (_sendMessageQueue.Count < 1){
                _currentMessage = null;
                return;
            }

            _currentMessage = _sendMessageQueue.Peek();
            SendOneMessage(_currentMessage);
        }

        /// <summary>
        /// Posts to the server's "client" endpoint with an 8000 ms timeout. The isQueued flag
        /// travels with the request so its reply can advance the queue.
        /// </summary>
        private void SendOneMessage(RequestMessage message){
            if (message.IsHandleNetEvent()){
                if (NetworkSendEvent != null){
                    NetworkSendEvent();
                }
            }

            string jsonString = GetSendString(message);
            byte[] bytes = System.Text.Encoding.Default.GetBytes(jsonString);
            string url = GameConfigData.GetGameServer("client");
            SendCmdRequestAsync(url, bytes, 8000, message.IsHandleNetEvent());
        }

        /// <summary>
        /// Each call starts a new thread that blocks on the POST and the response. It hands the
        /// outcome back only through the two caches and never touches queue state.
        /// </summary>
        private void SendCmdRequestAsync(string url, byte[] bytes, int timeOut, bool isQueued){
            Thread thread = new Thread(() =>
            {
                try{
                    string jsession = GetModule<AccountModule>().GetJSession();
                    // The session id is read when the thread runs, not when the message was
                    // queued.
                    url = url + ";jsessionid=" + jsession;

                    HttpWebRequest httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
                    httpWebRequest.Method = "POST";
                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.UserAgent = null;
                    httpWebRequest.ContentLength = bytes.Length;
                    httpWebRequest.Timeout = timeOut;
                    httpWebRequest.Headers.Add("Accept-Encoding", "gzip,deflate");
                    using (Stream requestStream = httpWebRequest.GetRequestStream()){
                        requestStream.Write(bytes, 0, bytes.Length);
                    }

                    using (HttpWebResponse webResponse = (HttpWebResponse) httpWebRequest.GetResponse()){
                        var receiveJsonString = GetResponseBody(webResponse);

                        lock (_receiveJsonCache){
                            _receiveJsonCache.Add(receiveJsonString);
                            _receiveQueuedCache.Add(isQueued);
                        }
                    }
                }
                catch (Exception exception){
                    lock (_processSendErrorCache){
                        _processSendErrorCache.Add(exception.Message);
                    }
                }
            });
            thread.Start();
        }


        /// <summary>
        /// Picks the decoder by substring of the lowercased Content-Encoding, so "GZIP" or "x-gzip"
        /// take the gzip branch. Gzip is read through SharpZipLib in 5000-byte chunks; all three
        /// paths decode the bytes as UTF-8.
        /// </summary>
        private string GetResponseBody(HttpWebResponse response){
            var result = string.Empty;
            if (response.ContentEncoding.ToLower().Contains("gzip")){
                using (var stream = new GZipInputStream(response.GetResponseStream())){
                    var ms = new MemoryStream(5000);
                    int count;
                    var buffer = new byte[5000];
                    while ((count = stream.Read(buffer, 0, buffer.Length)) != 0){
                        ms.Write(buffer, 0, count);
                    }

                    result = Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            else if (response.ContentEncoding.ToLower().Contains("deflate")){
                using (var respons =
                    new DeflateStream(response.GetResponseStream(), CompressionMode.Decompress)){
                    using (var reader = new StreamReader(respons, Encoding.UTF8)){
                        result = reader.ReadToEnd();
                        reader.Close();
                    }

                    respons.Close();
                }
            }
            else{
                using (var myResponseStream = response.GetResponseStream()){
                    using (var myStreamReader = new StreamReader(myResponseStream, Encoding.UTF8)){
                        result = myStreamReader.ReadToEnd();
                        myStreamReader.Close();
                    }

                    myResponseStream.Close();
                }
            }

            return result;
        }


        /// <summary>
        /// Each entry is taken out under the lock but handled outside it, so send threads are not
        /// blocked while handlers run.
        /// </summary>
        private void OnCheckReceiveData(float obj){
            while (true){
                string receiveJsonString;
                bool isQueued;
                lock (_receiveJsonCache){
                    if (_receiveJsonCache.Count == 0){
                        break;
                    }

                    receiveJsonString = _receiveJsonCache[0];
                    isQueued = _receiveQueuedCache[0];
                    _receiveJsonCache.RemoveAt(0);
                    _receiveQueuedCache.RemoveAt(0);
                }

                // Dispatch comes before advancing, so the events inside ReceiveMessage still see
                // the answered message as current.
                ReceiveMessage(receiveJsonString);
                // A reply to a message posted directly never advances the queue.
                if (isQueued && _currentMessage != null && _currentMessage.IsHandleNetEvent() &&
                    _sendMessageQueue.Count > 0){
                    SendNextCmdRequest();
                }
            }

            // One pass per error entry. Example: two errors drained together while a queued
            // message is current. The first raises NetworkSendErrorEvent and nulls
            // _currentMessage, keeping the head for ReSend; the second then takes the else branch
            // and dequeues that head.
            while (true){
                lock (_processSendErrorCache){
                    if (_processSendErrorCache.Count == 0){
                        break;
                    }

                    _processSendErrorCache.RemoveAt(0);
                }

                if (_currentMessage != null && _currentMessage.IsHandleNetEvent()){
                    if (NetworkSendErrorEvent != null){
                        NetworkSendErrorEvent();
                    }

                    _currentMessage = null;
                }
                else{
                    if (_sendMessageQueue.Count > 0){
                        _sendMessageQueue.Dequeue();
                    }

                    _currentMessage = null;
                }
            }
        }

        /// <summary>
        /// Hands the reply's "message" token to the handler for its "cmd". Each event fires only if
        /// _currentMessage is queued-type at dispatch time, whichever request produced the reply.
        /// </summary>
        private void ReceiveMessage(string jsonData){
            JObject jsonObj;
            try{
                jsonObj = JsonConvert.DeserializeObject(jsonData) as JObject;
                // JSON that is not an object, such as an array or null, is dropped without any
                // event.
                if (jsonObj == null){
                    return;
                }
            }
            catch (Exception){
                if (_currentMessage != null && _currentMessage.IsHandleNetEvent()){
                    if (ReceiveDataErrorEvent != null){
                        ReceiveDataErrorEvent();
                    }
                }

                return;
            }

            // A missing or unreadable "cmd" is reported as a receive error. A well-formed id with
            // no registered handler takes the error branch below.
            CmdId cmdId;
            try{
                cmdId = jsonObj["cmd"].ToObject<CmdId>();
            }
            catch (Exception){
                if (_currentMessage != null && _currentMessage.IsHandleNetEvent()){
                    if (ReceiveDataErrorEvent != null){
                        ReceiveDataErrorEvent();
                    }
                }

                return;
            }
            if (!_callbackHandlerDictionary.TryGetValue(cmdId, out INetCallbackHandler callback)){
                if (_currentMessage != null && _currentMessage.IsHandleNetEvent()){
                    if (ReceiveDataErrorEvent != null){
                        ReceiveDataErrorEvent();
                    }
                }

                return;
            }

            try{
                int errorCode = jsonObj["errCode"].ToObject<int>();
                if (errorCode != 0){
                    // sessionKey为null 已离线
                    if (errorCode == (int) NetErrorCode.USER_SESSION_NULL && GetModule<AccountModule>().HasLogin){
                        if (_currentMessage != null && _currentMessage.IsHandleNetEvent()){
                            if (ReceiveDataErrorEvent != null){
                                ReceiveDataErrorEvent();
                            }
                        }

                        if (_currentMessage != null && _currentMessage.IsHandleNetEvent()){
                            if (UserSessionNullEvent != null){
                                UserSessionNullEvent();
                            }
                        }

                        return;
                    }

                    // True means the handler took care of the error, and the reply still goes on
                    // to ProcessMessage.
                    if (!callback.ProcessError(errorCode, jsonObj["err"].ToString())){
                        if (_currentMessage != null && _currentMessage.IsHandleNetEvent()){
                            if (ReceiveDataErrorEvent != null){
                                ReceiveDataErrorEvent();
                            }
                        }

                        return;
                    }
                }
            }
            catch (Exception){
                if (_currentMessage != null && _currentMessage.IsHandleNetEvent()){
                    if (ReceiveDataErrorEvent != null){
                        ReceiveDataErrorEvent();
                    }
                }
            }

            try{
                if (_currentMessage != null && _currentMessage.IsHandleNetEvent()){
                    if (NetworkReceiveEvent != null){
                        NetworkReceiveEvent();
                    }
                }

                // Exceptions thrown by the handler are swallowed, so OnCheckReceiveData still
                // advances the queue. A reply without "message" passes null.
                callback.ProcessMessage(jsonObj["message"]);
            }
            catch (Exception){
            }
        }

        /// <summary>
        /// With Json.NET's default settings the body is
        /// {"cmd":N,"errCode":0,"err":null,"token":null,"message":{...}}, minus the fields a
        /// message opts out of through JsonProperty.
        /// </summary>
        private string GetSendString(RequestMessage messageData){
            RequestJson requestJson = new RequestJson();
            requestJson.cmd = (int) messageData.GetCmdID();
            requestJson.message = messageData;
            string jsonString = JsonConvert.SerializeObject(requestJson);
            return jsonString;
        }


        /// <summary>
        /// Returns null either when offline, after raising NetworkUnavailableEvent, or when
        /// creating or starting the Uploader throws.
        /// </summary>
        public Uploader SendUploadRequest(string relativePath,
                                          Dictionary<string, UTuple<string, byte[]>> dataFields,
                                          Dictionary<string, string> otherFields = null,
                                          params object[] objectParams){
            if (!IsNetWorkAvailable()){
                if (NetworkUnavailableEvent != null){
                    NetworkUnavailableEvent();
                }

                return null;
            }

            string jsession = GetModule<AccountModule>().GetJSession();
            relativePath = relativePath + ";jsessionid=" + jsession;
            string url = GameConfigData.GetUploadFileServer(relativePath);

            try{
                Uploader uploader = new Uploader(url, dataFields, _netController, objectParams);
                // Must be set before Upload, because UploadFile copies Fields into the form before
                // its first yield.
                uploader.Fields = otherFields;
                uploader.Upload();
                return uploader;
            }
            catch (Exception){
                return null;
            }
        }

        /// <summary>
        /// Unlike GETs and uploads, this path carries no session id. The Downloader is returned
        /// already started, so callers subscribe on the returned object.
        /// </summary>
        public Downloader SendDownloadRequest(string relativePath, params object[] paramsObject){
            if (!IsNetWorkAvailable()){
                if (NetworkUnavailableEvent != null){
                    NetworkUnavailableEvent();
                }

                return null;
            }
            string url = GameConfigData.GetDownloadFileServer(relativePath);

            Downloader downloader = new Downloader(url, _netController, paramsObject);
            downloader.Download();
            return downloader;
        }
    }
}
