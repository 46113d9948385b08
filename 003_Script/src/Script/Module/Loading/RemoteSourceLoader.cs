/*
 * Downloads a list of resource files from a server, one after another, and writes each under a
 * local root folder. Load hands over the list, and LoadOne takes its first entry and starts a
 * coroutine that fetches, saves and reports it before calling LoadOne again, so only one request
 * runs at a time. Each relative path is checked against the local root before download and again
 * before writing. A run ends at the first failure or when the list is empty, and either way all
 * three events lose their subscribers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Script.Manager.Config;
using UgcCore.Interfaces;
using UnityEngine;
using UnityEngine.Networking;

namespace Script.Module.Loading
{
    using Debug = UnityEngine.Debug;
    public class RemoteSourceLoader
    {
        public event Action<string,float> LoadProgressEvent;
        public event Action LoadErrorEvent;
        public event Action LoadCompleteEvent;
        private ICoroutineExecutor _coroutineExecutor;
        private string _remoteUrl;
        private string _localRoot;
        private List<string> _resList;
        private string _current;
        private int _loadedCount;
        private int _totalCount = 0;

        public RemoteSourceLoader(string remoteUrl,string localRoot,ICoroutineExecutor coroutineExecutor)
        {
            _remoteUrl = remoteUrl;
            _localRoot = localRoot;
            _coroutineExecutor = coroutineExecutor;
        }

        public void Load(List<string> resList)
        {
            _resList = resList;
            // The total is read before LoadOne empties this same list object with RemoveAt. An
            // empty list completes at once, so the zero total is never divided by.
            _totalCount = _resList.Count;
            LoadOne();
        }

        private void LoadOne()
        {
            if (_resList.Count<1)
            {
                LoadCompleteEvent?.Invoke();
                RemoveAllEvent();
                return;
            }

            _current = _resList[0];
            _resList.RemoveAt(0);
            _coroutineExecutor.StartCoroutine(LoadOne(_current));
        }

        private IEnumerator LoadOne(string relativePath)
        {
            if (GetLocalPath(relativePath) == null)
            {
                Debug.LogError("invalid res path:" + relativePath);
                LoadErrorEvent?.Invoke();
                RemoveAllEvent();
                yield break;
            }
            // This is plain concatenation, so the remote URL is expected to end with a separator,
            // e.g. ".../12/" plus "a/b.png".
            string path = _remoteUrl + relativePath;
            UnityWebRequest request = UnityWebRequest.Get(path);
            yield return request.SendWebRequest();
            if (request.isDone && string.IsNullOrEmpty(request.error))
            {
                _loadedCount++;
                WriteToFile(relativePath, request.downloadHandler.data);
                // This is the fraction of the whole list, e.g. the 3rd of 4 files reports 0.75.
                LoadProgressEvent?.Invoke(relativePath, ((float) _loadedCount / _totalCount));
                LoadOne();
            }
            else
            {
                LoadErrorEvent?.Invoke();
                RemoveAllEvent();
            }
        }

        private void RemoveAllEvent()
        {
            // Once cleared, a finished or failed loader raises no further events to its earlier
            // listeners.
            LoadErrorEvent = null;
            LoadCompleteEvent = null;
            LoadProgressEvent = null;
        }

        /// <summary>
        /// Returns null when the resolved path leaves the root, e.g. root "/data" with "../x"
        /// resolves to "/x", which lacks the prefix "/data/".
        /// </summary>
        private string GetLocalPath(string relativePath)
        {
            string root = _localRoot;
            string path = Path.Combine(root, relativePath);
            string rootFull = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            // A trailing separator is added so that a sibling folder such as "/data2" does not
            // pass the prefix test.
            string prefix = rootFull.EndsWith(Path.DirectorySeparatorChar.ToString()) ||
                            rootFull.EndsWith(Path.AltDirectorySeparatorChar.ToString())
                ? rootFull
                : rootFull + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.Ordinal))
            {
                return null;
            }
            return path;
        }

        private void WriteToFile(string relativePath, byte[] downloadHandlerData)
        {
            string path = GetLocalPath(relativePath);
            if (path == null)
            {
                throw new IOException("res path is outside the data root: " + relativePath);
            }
            string dirName = Path.GetDirectoryName(path);
            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }
            // An existing file at the path is deleted first, then written again with the
            // downloaded bytes.
            if(File.Exists(path))
            {
                File.Delete(path);
            }
            File.WriteAllBytes(path, downloadHandlerData);
        }
    }
}
