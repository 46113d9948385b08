/*
 * Runs the desktop resource update. It asks the version server for the remote resource version,
 * and when that is higher than GameVersion.ResVersion it downloads one source.ulp package, writes
 * it to a temporary file and extracts it into the data root on a worker thread. It then saves the
 * new version and signals that loading is complete. Both download progress and extraction are
 * watched by callbacks registered on Timer's fixed update, and each callback is removed when its
 * step ends. The loading panel follows every stage through the public events.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Script.UILogic.Loading;
using Script.Version;
using UgcCore.TimerCore;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Manager.Storage;
using UgcCore.Interfaces;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;
using Timer = UgcCore.TimerCore.Timer;

namespace Script.Module.Loading
{
    using Debug = UnityEngine.Debug;
    public class PCResourceLoader:LoadingManagerBase
    {
        public event Action RequestRemoteVersionEvent;
        /// <summary>
        /// The int is a status: -1 for any failure (no network, request error, empty or unparsable
        /// reply) and 0 when the local version is current. The string carries the message, or null.
        /// </summary>
        public event Action<int,string> RequestRemoteVersionResultEvent;
        public event Action LoadResPackageEvent;
        public event Action LoadResPackageErrorEvent;
        public event Action<float> LoadResProgressEvent;
        public event Action UnPackEvent;
        public event Action UnpackCompleteEvent;
        private LoadingPanel _panel;
        private ICoroutineExecutor _coroutineExecutor;
        private int _remoteResVersion;
        private UnityWebRequest _request;
        /// <summary>
        /// _isComplete and _unpackFailed are written by the extraction thread and read on the main
        /// thread by CheckComplete.
        /// </summary>
        private bool _isComplete;
        private volatile bool _unpackFailed;
        private Thread _unpackThread;

        public override void Load()
        {
            // The panel is created only once per loader, so calling Load again reuses it and just
            // restarts the version request.
            if (!_panel)
            {
                GameObject panelObj =
                    UnityEngine.Object.Instantiate(Resources.Load("UIResource/Loading/PCLoadingPanel")) as GameObject;
                _panel = panelObj.GetComponent<LoadingPanel>();
                _panel.transform.SetParent(GameObject.Find("Canvas").transform, false);
                _panel.SetManager(this);
            }

            _coroutineExecutor = Script.Manager.Game.GameManager.GetInstance().GetApplication().GetCoroutineExecutor();

            RequestRemoteVersion();
        }

        private void RequestRemoteVersion()
        {
            // With no network the request is never sent, and the panel gets -1 with a
            // network-unavailable message.
            if(!NetManager.GetInstance().IsNetWorkAvailable())
            {
                RequestRemoteVersionResultEvent?.Invoke(-1,"网络连接不可用，请检查网络链接是否正常");
                return;
            }
            RequestRemoteVersionEvent?.Invoke();
            string url = GameConfigData.GetResourceVersionServer("win64");
            _coroutineExecutor.StartCoroutine(StartRequest(url));
            
        }

        private IEnumerator StartRequest(string url)
        {
            yield return new WaitForSeconds(0.2f);
            UnityWebRequest request = UnityWebRequest.Get(url);
            request.method = "GET";
            // The timeout is five seconds; a failure shows up as isNetworkError and is reported as
            // -1 with request.error.
            request.timeout = 5;

            yield return request.SendWebRequest();
            if (request.isNetworkError)
            {
                Debug.LogError(request.error);
                RequestRemoteVersionResultEvent?.Invoke(-1,request.error);
            }
            else if (request.isDone)
            {
                if (string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    Debug.LogError("request remote res version error");
                    RequestRemoteVersionResultEvent?.Invoke(-1,request.error);
                    yield break;
                }

                Debug.Log("res version :" + request.downloadHandler.text);
                try
                {
                    // int.Parse throws on non-numeric text, and the catch turns that into a -1
                    // result. For example, a reply of "12" with ResVersion 11 starts the package
                    // download, while 11 or lower finishes without one.
                    _remoteResVersion = int.Parse(request.downloadHandler.text);
                    if (_remoteResVersion>GameVersion.ResVersion)
                    {
                        RequestRemoteRes();
                    }
                    else
                    {
                        _coroutineExecutor.StartCoroutine(NoVersion());
                    }

                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                    RequestRemoteVersionResultEvent?.Invoke(-1,e.Message);
                }
            }
        }

        private IEnumerator NoVersion()
        {
            RequestRemoteVersionResultEvent?.Invoke(0, null);
            // Loading complete is dispatched half a second after the 0 result.
            yield return new WaitForSeconds(0.5f);
            DispatchLoadingCompleteEvent();
        }

        private void RequestRemoteRes()
        {
            _coroutineExecutor.StartCoroutine(LoadPackage());
        }

        void CheckDownloadProgress(float time)
        {
            LoadResProgressEvent?.Invoke(_request.downloadProgress);
        }

        private IEnumerator LoadPackage()
        {
            LoadResPackageEvent?.Invoke();
            yield return new WaitForSeconds(0.5f);
            
            string url = GameConfigData.GetResourceServer("win64", "source.ulp");
            _request = UnityWebRequest.Get(url);
            // CheckDownloadProgress reads _request on every fixed update, so _request must be
            // assigned before the callback is added. The callback is removed as soon as the
            // request finishes, whatever the result.
            Timer.AddFixedUpdateEvent(CheckDownloadProgress);
            yield return _request.SendWebRequest();

            Timer.RemoveFixedUpdateEvent(CheckDownloadProgress);

            if (!_request.isNetworkError && !_request.isHttpError)
            {
                byte[] bytes = _request.downloadHandler.data;
                MovePackComplete(bytes);
            }
            else
            {
                LoadResPackageErrorEvent?.Invoke();
                Debug.LogError("can not find source.ulp from remote");
            }
        }

        private void MovePackComplete(byte[] content)
        {
            Debug.Log("move package");
            UnPackEvent?.Invoke();
            File.WriteAllBytes(GetTempFilePath(),content);
            Unpack(GetTempFilePath());
        }

        private void UnpackComplete()
        {
            // The temporary package is deleted only after a successful extraction; after a failure
            // it stays in the cache.
            if (File.Exists(GetTempFilePath()))
            {
                File.Delete(GetTempFilePath());
            }
            ClearOldUserData();
           UnpackCompleteEvent?.Invoke();
            
            // The remote version is saved only after the files are extracted and the old edit data
            // is cleared, so an interrupted extraction leaves the old version number saved.
            WriteNewVersion();
            DispatchLoadingCompleteEvent();
        }

        private void WriteNewVersion()
        {
            GameVersion.SaveToLocalVersion(_remoteResVersion.ToString());
        }

        private void Unpack(string path)
        {
            // Both flags are reset before the thread starts, so a result from an earlier attempt
            // cannot end this one.
            _isComplete = false;
            _unpackFailed = false;
            Timer.AddFixedUpdateEvent(CheckComplete);
            
            string dest = GameConfigData.GetDataRootPath();
            _unpackThread = new Thread(ExtractPackage);
            _unpackThread.Start();
            // Subscribing to the quit event lets a quit during extraction abort the thread;
            // CheckComplete unsubscribes once it sees either outcome.
            GameManager.GetInstance().GetApplication().ApplicationQuitEvent += OnQuitApplication;
            void ExtractPackage()
            {
                try
                {
                    FastZip fastZip = new FastZip();
                    fastZip.ExtractZip(path, dest, "");
                    _isComplete = true;
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                    _unpackFailed = true;
                }
            }
        }

        public void OnQuitApplication()
        {
            GameManager.GetInstance().GetApplication().ApplicationQuitEvent -= OnQuitApplication;
            _unpackThread.Abort();
        }

        private void CheckComplete(float obj)
        {
            // Success is checked before failure. Both branches drop the quit handler and the
            // thread reference and stop polling before they report.
            if (_isComplete)
            {
                GameManager.GetInstance().GetApplication().ApplicationQuitEvent -= OnQuitApplication;
                _unpackThread = null;
                
                Timer.RemoveFixedUpdateEvent(CheckComplete);
                UnpackComplete();
            }
            else if (_unpackFailed)
            {
                GameManager.GetInstance().GetApplication().ApplicationQuitEvent -= OnQuitApplication;
                _unpackThread = null;

                Timer.RemoveFixedUpdateEvent(CheckComplete);
                LoadResPackageErrorEvent?.Invoke();
            }
        }

        private void ClearOldUserData()
        {
            LocalStorageManager.GetInstance().DeleteAllUserData("edit_source_file");
        }

        private string GetTempFilePath()
        {
            // The same fixed path is used for writing, extracting and deleting, so each new
            // download overwrites the previous temporary package.
            return Path.Combine(Application.temporaryCachePath, "source.ulp");
        }
    }
}
