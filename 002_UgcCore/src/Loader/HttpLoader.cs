/*
 * Downloads a URL into memory on a coroutine and reports through the callback, which always runs
 * once the request finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UgcCore.Interfaces;
using UnityEngine.Networking;

namespace UgcCore.Loader
{
    public class HttpLoader:ILoader
    {
        private readonly Action<ILoader> _callback;
        private UnityWebRequest _request;
        private object _data;
        private readonly ICoroutineExecutor _coroutineExecutor;
        public string Url { get; }
        public HttpLoader(string url, ICoroutineExecutor coroutineExecutor, Action<ILoader> callback,params object[] loadParams)
        {
            Url = url;
            // The default timeout is one second, in UnityWebRequest's unit of seconds; the value
            // is read when LoadCoroutine builds the request.
            Timeout = 1;
            _coroutineExecutor = coroutineExecutor;
            _callback = callback;
            LoaderParams = loadParams;
        }
        public string SourcePath => Url;
        public int Timeout { get; set; }
        public string ErrorMessage { get; private set; }
        public object GetLoadedResource()
        {
            return _data;
        }

        public object[] LoaderParams { get; }
        
        
        public void Load()
        {
            _coroutineExecutor.StartCoroutine(LoadCoroutine());
        }

        private IEnumerator LoadCoroutine()
        {
            _request = new UnityWebRequest(Url) {timeout = Timeout};
            var downloadHandlerBuffer = new DownloadHandlerBuffer();
            _request.downloadHandler = downloadHandlerBuffer;
            yield return _request.SendWebRequest();
            // Only network errors set ErrorMessage; a response code other than 200 leaves both
            // ErrorMessage and the resource null.
            if (_request.isNetworkError)
            {
                ErrorMessage = _request.error;
            }
            else
            {
                if (_request.responseCode == 200 && _request.downloadHandler != null)
                {
                    // The resource is a one-element List<object> that wraps the raw response
                    // bytes, not the byte array itself.
                    _data = new List<object>(1) { _request.downloadHandler.data};
                }
            }
            _callback?.Invoke(this);
        }
    }
}
