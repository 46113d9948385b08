/*
 * Fetches one URL with a UnityWebRequest GET inside a coroutine and reports back through events.
 * Progress is reported on every fixed-update tick while the request runs. After that, either the
 * error text is reported, or completion is reported and the body is left in DownloadData. Download
 * starts the coroutine and ignores calls while one is running. ParamsObject carries the caller's
 * extra values back to completion handlers, which receive the whole Downloader.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Script.Manager.Net
{
    public class Downloader
    {
        public event Action<Downloader> DownloadCompleteEvent;
        public event Action<float> DownloadProgressEvent;
        public event Action<string> DownloadErrorEvent;

        private string _url;

        private UgcCore.Interfaces.ICoroutineExecutor _coroutineExecutor;

        private bool _isStarted;

        private UnityWebRequest _request;

        public byte[] DownloadData;
        public object[] ParamsObject;
        private Coroutine _downloadCoroutine;


        public Downloader(string url, UgcCore.Interfaces.ICoroutineExecutor coroutineExecutor,
                          params object[] paramsObject){
            this._url = url;
            _coroutineExecutor = coroutineExecutor;
            ParamsObject = paramsObject;
        }
        

        public void Download(){
            if (_isStarted){
                return;
            }
            _isStarted = true;
            _downloadCoroutine = _coroutineExecutor.StartCoroutine(StartDownload());
        }

        /// <summary>
        /// The timer's argument is ignored; the value reported is the request's own
        /// downloadProgress.
        /// </summary>
        private void OnCheckProgress(float progress){
            if (DownloadProgressEvent != null){
                DownloadProgressEvent(_request.downloadProgress);
            }
        }

        IEnumerator StartDownload(){
            _request = UnityWebRequest.Get(_url);
            UgcCore.TimerCore.Timer.AddFixedUpdateEvent(OnCheckProgress);
            yield return _request.SendWebRequest();
            if (_request.isHttpError || _request.isNetworkError){
                if (DownloadErrorEvent != null){
                    DownloadErrorEvent(_request.error);
                }
            }
            else if (_request.isDone){
                DownloadData = _request.downloadHandler.data;
                if (DownloadCompleteEvent != null){
                    DownloadCompleteEvent(this);
                }
            }

            // Clearing the flag and removing the progress hook after either outcome lets Download
            // run again on the same instance.
            _isStarted = false;
            UgcCore.TimerCore.Timer.RemoveFixedUpdateEvent(OnCheckProgress);
        }
    }
}
