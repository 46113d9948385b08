/*
 * Manages the list of imported local songs. Pressing the choose button reveals the import panel,
 * and the panel's update event is relayed as MusicUpdatedEvent with the song name. Each created
 * item's confirmed delete is forwarded as MusicDeleteEvent. ConfirmDelete, which is called
 * separately, removes and destroys that item and renumbers the rest.
 */
using System;
using Newtonsoft.Json;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Storage;
using Script.Module.Resource;

namespace Script.UILogic.MusicSelect
{
    public class LocalMusicList : MusicListBase
    {
        public Button Choose;
        public PCImportMusic ImportMusic;
        public event Action<string> MusicUpdatedEvent;
        public event Action SelectLocalMusicEvent;
        public event Action<LocalMusicItem> MusicDeleteEvent;
        
        protected override void Awake()
        {
            base.Awake();
            // The import panel starts hidden and is shown only by OnSelect.
            ImportMusic.gameObject.SetActive(false);
            Choose.onClick.AddListener(OnSelect);
            ImportMusic.AudioUpdatedEvent += OnUpdated;
        }
        
        private void OnUpdated(string musicName)
        {
            MusicUpdatedEvent?.Invoke(musicName);
        }
        protected override void ItemCreated(MusicItemBase item)
        {
            base.ItemCreated(item);
            (item as LocalMusicItem).DeleteLevelEvent += OnMusicDelete;
        }

        private void OnMusicDelete(LocalMusicItem obj)
        {
            MusicDeleteEvent?.Invoke(obj);
        }
        
        private void OnSelect()
        {
            ImportMusic.gameObject.SetActive(true);
            SelectLocalMusicEvent?.Invoke();
        }

        public void ConfirmDelete(MusicItemBase item)
        {
            _list.Remove(item);
            DestroyImmediate(item.gameObject);
            // Renumbers from 1 so the indexes stay contiguous after a removal. With three items,
            // deleting the second leaves indexes 1 and 2.
            ResortList();
        }

        private void ResortList()
        {
            for (int i = 0; i < _list.Count; i++)
            {
                _list[i].SetIndex(i + 1);
            }
        }
        
        protected override AudioFileInfoType FileType(MusicItemBase item)
        {
            return AudioFileInfoType.Custom;
        }

        /// <summary>
        /// Calls SetSelect on every item whose data path equals the given name. Duplicate paths are
        /// all selected, and no match selects nothing.
        /// </summary>
        public void SetSelect(string musicName)
        {
            foreach (var item in _list)
            {
                if (item.Data.Path == musicName)
                {
                    item.SetSelect();
                }
            }
        }
    }
}
