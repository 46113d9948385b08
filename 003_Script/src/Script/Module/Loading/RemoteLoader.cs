/*
 * Downloads a list of packages one after another through the inherited loader. Each package is
 * unpacked into persistentDataPath through a temporary file before the next one starts, and
 * LoadCompleteEvent is raised once the list is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Script.Manager.Config;
using UgcCore.Interfaces;
using UnityEngine;

namespace Script.Module.Loading
{
    public class RemoteLoader : LoadingLoader
    {
        private string _remoteUrl;
        private List<string> _resList;
        private string _current;
        public event Action LoadCompleteEvent;

        public RemoteLoader(string remoteUrl, ICoroutineExecutor coroutineExecutor) : base(coroutineExecutor)
        {
            _remoteUrl = remoteUrl;
        }

        /// <summary>
        /// Consumes the caller's list, since each call removes the first entry. The URL is plain
        /// concatenation, so _remoteUrl needs its trailing separator. An empty list fires
        /// completion at once.
        /// </summary>
        public void Load(List<string> resList)
        {
            _resList = resList;
            if (_resList.Count < 1)
            {
                LoadComplete();
                return;
            }
            _current = _resList[0];
            _resList.RemoveAt(0);
            Load(_remoteUrl + _current);
        }

        protected override void LoadPackageComplete(byte[] data)
        {
            base.LoadPackageComplete(data);
            File.WriteAllBytes(GetTempPackPath(_current),data);
            UnPack(GetTempPackPath(_current),Application.persistentDataPath); 
            File.Delete(GetTempPackPath(_current));
            Load(_resList);
        }

        private string GetTempPackPath(string fileName)
        {
            return Path.Combine(GameConfigData.GetTempFolderPath(""),fileName);
        }

        private void LoadComplete()
        {
            LoadCompleteEvent?.Invoke();
            // Clearing the subscribers makes completion fire only once per subscription.
            LoadCompleteEvent = null;
        }
    }
}
