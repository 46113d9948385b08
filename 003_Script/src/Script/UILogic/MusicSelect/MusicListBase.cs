/*
 * Builds and maintains a list of MusicItemBase rows from IMusicItemData. For each entry it clones
 * the inactive template Item under the template's parent and keeps the clones in _list. Row
 * clicks, confirms and favorite toggles are forwarded through the list's own events. Confirm adds
 * the audio type from FileType, which a subclass must override because the base throws. OnInited
 * has to be called before favorite changes broadcast as "music_select_favorite" can update the
 * matching row.
 */
using System;
using System.Collections.Generic;
using Script.Events;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using UgcCore.EventCore;
using UnityEngine;

namespace Script.UILogic.MusicSelect
{
    public class MusicListBase : MonoBehaviour
    {
        public MusicItemBase Item;

        public event Action<MusicItemBase> MusicPlayEvent;
        public event Action<MusicItemBase, bool> MusicFavoriteEvent;
        public event Action<AudioFileInfoType, IMusicItemData> MusicConfirmEvent;
        protected List<MusicItemBase> _list = new List<MusicItemBase>();
        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            // The template stays hidden; only its clones are shown.
            Item.gameObject.SetActive(false);
        }

        public virtual void OnInited()
        {
            var eventSystem = GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter();
            eventSystem.AddEventListener("music_select_favorite", OnFavoriteEvent);
        }

        private void OnFavoriteEvent(CoreEvent obj)
        {
            // The cast throws if another event type is dispatched under this name.
            var e = (Script.Events.MusicFavoriteEvent) obj;
            var item = GetItem(e.resId);
            if (item)
            {
                item.SetFavorite(e.isFavorite);
            }
        }

        public void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }

        public void SetData(List<IMusicItemData> itemDatas)
        {
            // Clearing runs first, so passing null empties the list. Indices are taken from the
            // data as given, not renumbered.
            Clear();

            if (itemDatas == null)
            {
                return;
            }

            foreach (var itemData in itemDatas)
            {
                CreateItem(itemData);
            }
        }

        public void Clear()
        {
            if (_list == null)
            {
                return;
            }

            foreach (var item in _list)
            {
                Destroy(item.gameObject);
            }

            _list.Clear();
        }

        protected virtual MusicItemBase CreateItem(IMusicItemData data)
        {
            var item = Instantiate(Item, Item.transform.parent);
            // Rows are named by ResourceId, which also keys GetItem, AddData and Remove.
            item.name = data.ResourceId.ToString();
            item.gameObject.SetActive(true);
            item.SetData(data);
            item.MusicPlayEvent += OnMusicPlay;
            item.MusicConfirmEvent += OnMusicConfirm;
            item.MusicFavoriteEvent += OnMusicFavorite;
            // The hook runs before the row is added to _list, so an override sees the list without
            // it.
            ItemCreated(item);
            _list.Add(item);

            return item;
        }

        public virtual MusicItemBase GetItem(long resId)
        {
            if (_list == null)
            {
                return null;
            }

            foreach (var item in _list)
            {
                // Returns the first row whose ResourceId matches, or null if none does.
                if (item.Data.ResourceId == resId)
                {
                    return item;
                }
            }

            return null;
        }

        public void AddData(IMusicItemData itemDatas)
        {
            if (itemDatas == null)
            {
                return;
            }

            // A ResourceId already present is ignored.
            if (_list.Find(e => e.Data.ResourceId == itemDatas.ResourceId) != null)
            {
                return;
            }

            // Numbering continues after the last row: with 3 rows the new one gets index 4.
            itemDatas.Index = _list.Count + 1;
            CreateItem(itemDatas);
        }

        public virtual void Remove(long resId)
        {
            if (_list == null)
            {
                return;
            }

            // FindAll returns a separate list, so removing from _list inside the loop does not
            // disturb the enumeration.
            foreach (var item in _list.FindAll(e => e.Data.ResourceId == resId))
            {
                _list.Remove(item);
                if (item)
                {
                    item.gameObject.SetActive(false);
                    Destroy(item.gameObject);
                }
            }

            // Renumbering closes the gap: removing the second of four rows leaves indices 1, 2, 3.
            UpdateIndex();
        }

        public virtual void UpdateIndex()
        {
            if (_list == null)
            {
                return;
            }

            for (int i = 0; i < _list.Count; i++)
            {
                _list[i].SetIndex(i + 1);
            }
        }

        protected virtual void ItemCreated(MusicItemBase item)
        {
        }

        private void OnMusicFavorite(MusicItemBase obj, bool isOn)
        {
            MusicFavoriteEvent?.Invoke(obj, isOn);
        }

        private void OnMusicConfirm(MusicItemBase obj)
        {
            MusicConfirmEvent?.Invoke(FileType(obj), obj.Data);
        }

        private void OnMusicPlay(MusicItemBase obj)
        {
            MusicPlayEvent?.Invoke(obj);
        }

        protected virtual AudioFileInfoType FileType(MusicItemBase obj)
        {
            throw new Exception("no implement");
        }
    }
}
