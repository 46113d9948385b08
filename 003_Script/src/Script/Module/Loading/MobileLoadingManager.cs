using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Script.Version;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.UILogic.Loading;
using UgcCore.Interfaces;
using UgcCore.TimerCore;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;
using Timer = UgcCore.TimerCore.Timer;

namespace Script.Module.Loading
{
    using Debug = UnityEngine.Debug;
    public class MobileResourceLoader:LoadingManagerBase
    {
        private string _versionUrl;
        private ICoroutineExecutor _coroutineExecutor;
        private int _remoteResVersion;
        private string _tempResPackagePath;
        private string _resInfoFile;
        private string _resourceServerRoot;
        private UnityWebRequest _downloadPackageRequest;
        private Action UnpackCompleteFunc;
        private bool _isUnpackComplete = false;
        private volatile bool _isUnpackFailed;
        private LoadingSourceInfo _localSourceInfo;
        private LoadingSourceInfo _remoteSourceInfo;
        private DownloadRes _downloadInfo;
        private RemoteSourceLoader _remoteResourceLoader;
        private int _loadCount;
        public event Action RequestResPackageInfoEvent;
        public event Action RequestResPackageInfoErrorEvent;
        public event Action<ResPackageInfo> RequestResPackageInfoComplete;
        public event Action DownloadResPackageEvent;
        public event Action<float> DownloadResPackageProgressEvent;
        public event Action DownloadResPackageCompleteEvent;
        public event Action DownloadResPackageErrorEvent;
        public event Action<DownloadRes> DownloadResFileEvent;
        public event Action<float> DownloadResFileProgressEvent;
        public event Action DownloadResFileCompleteEvent;
        public event Action DownloadResFileErrorEvent;
        public event Action UnpackResPackageEvent;
        public event Action UnpackCompleteEvent;
        public event Action HandleLocalPackageEvent;
        public event Action RequestRemoteVersionEvent;
        public event Action RequestRemoteVersionFailedEvent;
        public event Action ParseRemoteVersionDataError;
        public event Action PackageUpdateEvent;
        public event Action NoNewVersionEvent;
        public event Action LocalFileErrorEvent;

        public override void Load()
        {
            //显示loading界面
            InitPanel();
            
            //设置源数据保存位置
            _coroutineExecutor = GameManager.GetInstance().GetApplication().GetCoroutineExecutor();
            _resInfoFile = Path.Combine(GameConfigData.GetDataRootPath(), "res_info");
            string platform = "";
            #if UNITY_IOS
            platform = "ios";
            #else
            platform = "android";
            #endif
            //设置本地安装包内源数据保存路径
            _tempResPackagePath = Path.Combine(Application.temporaryCachePath, "source.ulp.tmp");
            _resourceServerRoot = GameConfigData.GetResourceServer(platform, "");
            //开始加载
            RequestVersion();
            //加载逻辑：包版本更新【游戏更新覆盖安装包】->本地源和版本文件检测->拆包->请求版本->请求下载源->下载源包->解压源包
        }

        private void InitPanel()
        {
            MobileLoadingPanel panel = (UnityEngine.Object.Instantiate(Resources.Load("UIResource/Loading/MobileLoadingPanel")) as GameObject)
            .GetComponent<MobileLoadingPanel>();
            panel.transform.SetParent(GameObject.Find("Canvas").transform, false);
            panel.SetManager(this);
        }
        
        private void CheckLocalPackage()
        {
            if (GameVersion.HasVersionFile())
            {
                RequestRemoteResVersion();
            }
            else
            {
                DispatchEvent(HandleLocalPackageEvent);
                _coroutineExecutor.StartCoroutine(CopyResPackageToTemp());
            }
        }
        
        private IEnumerator CopyResPackageToTemp()
        {
            WWW www = new WWW(Path.Combine(Application.streamingAssetsPath, "source.ulp"));
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                File.WriteAllBytes(_tempResPackagePath, www.bytes);
                Debug.Log("copy to local res");
                UnpackResPackage(UnPackLocalComplete);
            }
            else
            {
                if (!string.IsNullOrEmpty(www.error))
                {
                    RequestVersion();
                }
            }
        }

        private void UnPackLocalComplete()
        {
            GameVersion.ParseVersion();
            //解压完成，再次检测更新
            RequestRemoteResVersion();
        }
        
        private void RequestVersion()
        {
            _coroutineExecutor.StartCoroutine(SendRequestPackageVersion());
        }

        private IEnumerator SendRequestPackageVersion()
        {
            string platform = "";
            #if UNITY_IOS
            platform = "ios";
            #else
            platform = "android";
            #endif
            UnityWebRequest request = UnityWebRequest.Get(GameConfigData.GetPackageVersionServer(platform));
            Debug.Log("get remote version url:" + GameConfigData.GetPackageVersionServer(platform));
            yield return request.SendWebRequest();
            if (!request.isNetworkError && !request.isHttpError)
            {
                Debug.Log("get remote version:" + request.downloadHandler.text);
                ParseRemoteVersion(request.downloadHandler.text);
            }
            else
            {
                DispatchEvent(RequestRemoteVersionFailedEvent);
            }
        }

        private void ParseRemoteVersion(String version)
        {
            int subVersion = int.Parse(version.Split('.')[0]);
            if (subVersion > GameVersion.LocalVersion.GameVersion)
            {
                DispatchEvent(PackageUpdateEvent);
            }
            else
            {
                CheckLocalPackage();
            }
        }
        
        private void RequestRemoteResVersion()
        {
            DispatchEvent(RequestRemoteVersionEvent);
            _coroutineExecutor.StartCoroutine(SendRequestVersionRequest());
        }

        private IEnumerator SendRequestVersionRequest()
        {
            yield return new WaitForSeconds(0.5f);
            string platform = "android";
        #if UNITY_IOS
            platform = "ios";
        #else
            platform = "android";
        #endif
            string url = GameConfigData.GetResourceVersionServer(platform);
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
            if (!request.isNetworkError && !request.isHttpError)
            {
                _remoteResVersion = string.IsNullOrEmpty(request.downloadHandler.text)
                    ? 0
                    : int.Parse(request.downloadHandler.text);
                Debug.Log("remote res version:" + _remoteResVersion);
                CheckResInfo();
            }
            else
            {
                DispatchEvent(RequestRemoteVersionFailedEvent);
            }
        }

        private void CheckResInfo()
        {
            if (!File.Exists(_resInfoFile))
            {
                _coroutineExecutor.StartCoroutine(RequestResInfo());
            }
            else
            {
                CompareVersion();
            }
        }

        private IEnumerator RequestResInfo()
        {
            string url = Path.Combine(_resourceServerRoot, "res_packge_info");
            UnityWebRequest request = UnityWebRequest.Get(url);
            DispatchEvent(RequestResPackageInfoEvent);
            yield return request.SendWebRequest();
            if (!request.isNetworkError && !request.isHttpError)
            {
                Debug.Log("res package info:"+request.downloadHandler.text);
                try
                {
                    ResPackageInfo info = JsonConvert.DeserializeObject<ResPackageInfo>(request.downloadHandler.text);
                    RequestResPackageInfoComplete?.Invoke(info);
                }
                catch (Exception e)
                {
                    DispatchEvent(RequestResPackageInfoErrorEvent);
                }
            }
            else if(request.isHttpError||request.isNetworkError)
            {
                DispatchEvent(RequestResPackageInfoErrorEvent);
            }
        }

        public void LoadResPackage(ResPackageInfo packageInfo)
        {
            
            Debug.Log("download res package:"+_resourceServerRoot+"  "+packageInfo.Name);
            string url = Path.Combine(_resourceServerRoot,packageInfo.Name);
            _coroutineExecutor.StartCoroutine(StartDownloadResPackage(url));
        }

        void CheckDownloadPackageComplete(float obj)
        {
            DownloadResPackageProgressEvent?.Invoke(_downloadPackageRequest.downloadProgress);
        }
        
        
        private IEnumerator StartDownloadResPackage(string url)
        {
            DispatchEvent(DownloadResPackageEvent);
            yield return new WaitForSeconds(0.3f);

            _downloadPackageRequest = UnityWebRequest.Get(url);
            Timer.AddFixedUpdateEvent(CheckDownloadPackageComplete);
            yield return _downloadPackageRequest.SendWebRequest();
            
            if (!_downloadPackageRequest.isNetworkError && !_downloadPackageRequest.isHttpError)
            {
                DownloadResPackageProgressEvent?.Invoke(1);
                File.WriteAllBytes(_tempResPackagePath,_downloadPackageRequest.downloadHandler.data);
                yield return new WaitForSeconds(0.5f);
                Debug.Log("download res package complete");
                DispatchEvent(DownloadResPackageCompleteEvent);
                yield return new WaitForSeconds(0.3f);
                UnpackResPackage(UnPackComplete);
            }else if(_downloadPackageRequest.isNetworkError || _downloadPackageRequest.isHttpError)
            {
                DispatchEvent(DownloadResPackageErrorEvent);
            }
            Timer.RemoveFixedUpdateEvent(CheckDownloadPackageComplete);

            //dispose
            _downloadPackageRequest.Dispose();
        }
        
        //解压源数据
        void UnpackResPackage(Action completeFunc)
        {
            DispatchEvent(UnpackResPackageEvent);
            
            UnpackCompleteFunc = completeFunc;
            if (!File.Exists(_tempResPackagePath))
            {
                Debug.Log("temp res package path does not exist");
                _isUnpackComplete = true;
                return;
            }
            _isUnpackComplete = false;
            _isUnpackFailed = false;
            Timer.AddFixedUpdateEvent(CheckUnpackComplete);
            Debug.Log("unpack package:" + Time.realtimeSinceStartup);
            Thread subThread = new Thread(ExtractPackage);
            void ExtractPackage()
            {
                _isUnpackComplete = false;
                try
                {
                    FastZip fastZip = new FastZip();
                    fastZip.ExtractZip(_tempResPackagePath, GameConfigData.GetDataRootPath(), "");
                    _isUnpackComplete = true;
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                    _isUnpackFailed = true;
                }
            }

            subThread.Start();
        }
        
        private void CheckUnpackComplete(float time)
        {
            if (_isUnpackFailed)
            {
                Timer.RemoveFixedUpdateEvent(CheckUnpackComplete);
                DispatchEvent(DownloadResPackageErrorEvent);
                return;
            }
            if(!_isUnpackComplete)
            {
                return;
            }
            Timer.RemoveFixedUpdateEvent(CheckUnpackComplete);
            Debug.Log("unpack complete:" + Time.realtimeSinceStartup);
            UnpackCompleteFunc();
         }

        private void UnPackComplete()
        {
            DispatchEvent(UnpackCompleteEvent);
            ClearOldUserData();
           
            WriteNewVersion();
            ResComplete();
        }

        private void CompareVersion()
        {
            Debug.Log($"compare version:{GameVersion.ResVersion},{_remoteResVersion}");
            //处理强制更新
            if (GameVersion.ResVersion < _remoteResVersion)
            {
                string info = File.ReadAllText(_resInfoFile);
                try
                {
                    _localSourceInfo = JsonConvert.DeserializeObject<LoadingSourceInfo>(info);
                    Debug.Log("parse local source info:" + info);
                    _coroutineExecutor.StartCoroutine(RequestRemoteSourceInfo());
                }
                catch (Exception e)
                {
                    Debug.LogError("parse local source info error:" + e.Message);
                    DispatchEvent(LocalFileErrorEvent);
                }
            }
            else
            {
                //直接成功，进入游戏
                _coroutineExecutor.StartCoroutine(NoNewVersion());
            }
        }

        private IEnumerator NoNewVersion()
        {
            DispatchEvent(NoNewVersionEvent);
            yield return new WaitForEndOfFrame();
            ResComplete();
        }

        private IEnumerator RequestRemoteSourceInfo()
        {
            string path = Path.Combine(_resourceServerRoot, _remoteResVersion + @"/res_info");
            UnityWebRequest request = UnityWebRequest.Get(path);
            yield return request.SendWebRequest();
            if (!request.isNetworkError && !request.isHttpError)
            {
                string s = request.downloadHandler.text;
                try
                {
                    _remoteSourceInfo = JsonConvert.DeserializeObject<LoadingSourceInfo>(s);
                    ParseUpdateFileList();
                    DownloadResFileEvent?.Invoke(_downloadInfo);
                }
                catch (Exception e)
                {
                    DispatchEvent(ParseRemoteVersionDataError);
                    throw;
                }
            }
            else
            {
                //失败，提示网络错误，请直接退出游戏
                DispatchEvent(ParseRemoteVersionDataError);
            }
        }

        private void ParseUpdateFileList()
        {
            Dictionary<string, UpdateFileInfo> remoteFileList = _remoteSourceInfo.FileList;
            _downloadInfo = new DownloadRes();
            //first install
            if (_localSourceInfo?.FileList == null || _localSourceInfo.FileList.Count == 0)
            {
                // The downloaded files are recorded into the local list as they arrive.
                if (_localSourceInfo == null) _localSourceInfo = new LoadingSourceInfo();
                _localSourceInfo.FileList = new Dictionary<string, UpdateFileInfo>();
                foreach (var info in remoteFileList.Values)
                {
                    _downloadInfo.TotalSize += info.Size;
                    _downloadInfo.DownloadList.Add(info.RelativePath);
                }
            }
            else
            {
                var localFileList = _localSourceInfo.FileList;
                foreach (var fileInfo in remoteFileList)
                {
                    if (!localFileList.ContainsKey(fileInfo.Key))
                    {
                        _downloadInfo.TotalSize += fileInfo.Value.Size;
                        _downloadInfo.DownloadList.Add(fileInfo.Value.RelativePath);
                    }
                    else
                    {
                        var localFile = localFileList[fileInfo.Key];
                        if (fileInfo.Value.Md5 != localFile.Md5)
                        {
                            _downloadInfo.TotalSize += fileInfo.Value.Size;
                            _downloadInfo.DownloadList.Add(fileInfo.Value.RelativePath);
                        }
                    }
                }
            }
        }

        public void UpdateRes()
        {
            string path = Path.Combine(_resourceServerRoot, _remoteResVersion + "/");
            _remoteResourceLoader = new RemoteSourceLoader(path,GameConfigData.GetDataRootPath(), _coroutineExecutor);
            _remoteResourceLoader.LoadProgressEvent += OnLoadProgress;
            _remoteResourceLoader.LoadErrorEvent += OnDownloadError;
            _remoteResourceLoader.LoadCompleteEvent += OnDownloadComplete;
            _remoteResourceLoader.Load(_downloadInfo.DownloadList);
        }

        private void OnDownloadComplete()
        {
            _remoteResourceLoader.LoadProgressEvent -= OnLoadProgress;
            _remoteResourceLoader.LoadErrorEvent -= OnDownloadError;
            _remoteResourceLoader.LoadCompleteEvent -= OnDownloadComplete;
            //save file list info
            WriteInfo(_remoteSourceInfo);
            WriteNewVersion();
            DispatchEvent(DownloadResFileCompleteEvent);
            ResComplete();
        }

        private void OnDownloadError()
        {
            _remoteResourceLoader.LoadProgressEvent -= OnLoadProgress;
            _remoteResourceLoader.LoadErrorEvent -= OnDownloadError;
            _remoteResourceLoader.LoadCompleteEvent -= OnDownloadComplete;
            DispatchEvent(DownloadResFileErrorEvent);
        }

        private void OnLoadProgress(string relative, float obj)
        {
            DownloadResFileProgressEvent?.Invoke(obj);
            //save
            if (_loadCount++ % 10 == 0)
            {
                WriteInfo(_localSourceInfo);
            }

            if (!_remoteSourceInfo.FileList.ContainsKey(relative))
            {
                return;
            }

            if (_localSourceInfo.FileList.TryGetValue(relative, out var value))
            {
                _localSourceInfo.FileList[relative] = _remoteSourceInfo.FileList[relative];
            }
            else
            {
                _localSourceInfo.FileList.Add(relative, _remoteSourceInfo.FileList[relative]);
            }
        }

        private void WriteInfo(LoadingSourceInfo info)
        {
            string json = JsonConvert.SerializeObject(info);
            Debug.Log("write info "+_resInfoFile);
            File.WriteAllText(_resInfoFile, json);
        }

        private void WriteNewVersion()
        {
            GameVersion.ResVersion = _remoteResVersion;
            GameVersion.SaveToLocalVersion(_remoteResVersion.ToString());
        }
        
        private void DispatchEvent(Action loadEvent)
        {
            loadEvent?.Invoke();
        }
        
        private void ClearOldUserData()
        {
            
        }
        
        private IEnumerator LoadComplete()
        {
            yield return new WaitForSeconds(0.2f);
            DispatchLoadingCompleteEvent();
        }

        private void ResComplete()
        {
            _coroutineExecutor.StartCoroutine(LoadComplete());
        }

        public void RefuseUpdateRes()
        {
            ResComplete();
        }
    }
    
  
    
    public class DownloadRes
    {
        public long TotalSize=0;
        public List<string> DownloadList = new List<string>();
    }
}
