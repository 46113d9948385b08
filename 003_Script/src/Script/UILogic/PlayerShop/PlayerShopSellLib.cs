/*
 * A picker panel that lists the user's stored group block data from local storage as toggles and
 * lets up to 20 entries be chosen. Show copies the caller's current selection and rebuilds the
 * item views only when the stored data differs from what was last loaded. It then syncs every
 * toggle to that selection. Toggle changes update the selection and the counter text. The OK
 * button hands the selection list to ConfirmEvent and hides the panel.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Script.Manager.Config;
using Script.Manager.GameAudio;
using Script.Manager.Net;
using Script.Manager.Storage;
using Script.Manager.Storage.UserStorage;
using Script.Module.Resource;
using Script.Config;
using UnityEngine;
using UnityEngine.UI;
using ConfigData = Script.Config.ConfigData;

namespace Script.UILogic.PlayerShop
{
    public class PlayerShopSellLib : MonoBehaviour
    {
        public PlayerShopSellLibItem Item;
        public Button AddItemBtn;
        public Transform ItemContent;
        public Text numText;
        public Text emptyText;
        public Button OkBtn;
        private GroupBlockUserData _data;

        private List<PlayerShopSellLibItem> _itemList = new List<PlayerShopSellLibItem>();
        public event Action<List<GroupBlockUserDataItem>> ConfirmEvent;
        /// <summary>
        /// Working copy of the chosen entries. Show replaces its contents, and OnOkBtn passes this
        /// same list instance to listeners.
        /// </summary>
        private List<GroupBlockUserDataItem> selectedItems = new List<GroupBlockUserDataItem>();


        private void Awake()
        {
            // The template item is kept inactive. The visible entries are clones created by
            // InitData.
            Item.gameObject.SetActive(false);
            OkBtn.onClick.AddListener(OnOkBtn);
        }

        public void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLOSEWINDOW);
            Hide();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show(List<GroupBlockUserDataItem> selected)
        {
            gameObject.SetActive(true);
            selectedItems.Clear();
            selectedItems.AddRange(selected);
            if (NeedClearLast())
            {
                Clear();
                InitData();
            }

            // Runs even when no rebuild happened, because reused item views would otherwise still
            // show the previous selection.
            UpdateSelect();
            numText.text = selectedItems.Count + "/20";
            if (emptyText)
            {
                // The empty hint appears when no data is loaded, when the list is null, or when
                // the list holds zero entries.
                emptyText.gameObject.SetActive(!(_data != null && _data.GroupItemList != null && _data.GroupItemList.Count > 0));
            }
        }

        private void UpdateSelect()
        {
            foreach (PlayerShopSellLibItem item in _itemList)
            {
                item.toggle.enabled = false;
                // Selection is matched by Thumb value, so an entry shows as checked even when the
                // caller's list holds a different object with the same Thumb.
                item.toggle.isOn = selectedItems.Find(e => e.Thumb == item.Data.Thumb) != null;
                item.toggle.enabled = true;
            }
        }

        /// <summary>
        /// Reports whether the stored data differs from what the views were built from. If it does,
        /// the stored copy is adopted into _data. A difference means a changed count, or a cached
        /// Thumb that is missing from the stored list. For example, cached [a,b] against stored
        /// [b,a] counts as unchanged, so a change in order alone does not trigger a rebuild.
        /// </summary>
        private bool NeedClearLast()
        {
            var cur = LocalStorageManager.GetInstance().GetUserData<GroupBlockUserData>("group_block_data");
            if (_data == null)
            {
                _data = cur;
                return true;
            }
            if (_data.GroupItemList.Count != cur.GroupItemList.Count)
            {
                _data = cur;
                return true;
            }
            for (int i = 0; i < _data.GroupItemList.Count; i++)
            {
                if (!HasSameImage(_data.GroupItemList[i].Thumb, cur.GroupItemList))
                {
                    _data = cur;
                    return true;
                }
            }
            return false;
        }

        private bool HasSameImage(string name, List<GroupBlockUserDataItem> list)
        {
            foreach (var item in list)
            {
                if (item.Thumb == name)
                {
                    return true;
                }
            }
            return false;
        }

        private void InitData()
        {
            foreach (var blockUserDataItem in _data.GroupItemList)
            {
                PlayerShopSellLibItem item = Instantiate(Item, ItemContent);
                item.gameObject.SetActive(true);
                item.SetData(blockUserDataItem);
                item.SellLibItemSelectedEvent += OnSellLibSelect;
                item.toggle.enabled = false;
                item.toggle.isOn = selectedItems.Find(e => e.Thumb == blockUserDataItem.Thumb) != null;
                item.toggle.enabled = true;
                _itemList.Add(item);
            }
        }

        private void OnSellLibSelect(PlayerShopSellLibItem item, bool selected)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            if (selected)
            {
                if (!selectedItems.Contains(item.Data))
                {
                    // Caps the selection at 20. A 21st check is reverted by turning the toggle
                    // back off, so the view matches the list.
                    if (selectedItems.Count < 20)
                    {
                        selectedItems.Add(item.Data);
                    }
                    else
                    {
                        item.toggle.enabled = false;
                        item.toggle.isOn = false;
                        item.toggle.enabled = true;
                    }
                }
            }
            else
            {
                selectedItems.Remove(item.Data);
            }
            numText.text = selectedItems.Count + "/20";
        }

        private void OnOkBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            ConfirmEvent?.Invoke(selectedItems);
            Hide();
        }

        private void Clear()
        {
            foreach (PlayerShopSellLibItem item in _itemList)
            {
                // DestroyImmediate removes the clones at once, so the InitData call that follows
                // can add fresh ones without the old ones lingering under ItemContent for the rest
                // of the frame.
                DestroyImmediate(item.gameObject);
            }
            _itemList.Clear();
        }
    }
}
