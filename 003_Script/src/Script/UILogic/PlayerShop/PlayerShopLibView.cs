/*
 * Lists a player's block library entries as tiles cloned from the hidden Item template under
 * ItemContent. Show keeps the passed list and rebuilds one tile per entry, with the toggle off and
 * disabled and the delete button visible. Deleting a tile reports its entry through
 * LibItemSelectEvent with false and destroys the tile. The add button only forwards to
 * OnAddAction.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Storage.UserStorage;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.PlayerShop
{
    public class PlayerShopLibView : MonoBehaviour
    {
        public PlayerShopSellLibItem Item;
        public Button AddItemBtn;

        public Transform ItemContent;
        
        public event Action<GroupBlockUserDataItem,bool> LibItemSelectEvent;  
        
        /// <summary>
        /// Entries being shown; Show stores the caller's list as is, while NeedClearLast refills it
        /// with the elements of a new list.
        /// </summary>
        private List<GroupBlockUserDataItem> _data;

        public Action OnAddAction;

        /// <summary>
        /// Tiles created by InitData; the template Item is never in this list, so Clear leaves the
        /// template alone.
        /// </summary>
        private readonly List<PlayerShopSellLibItem> _itemList = new List<PlayerShopSellLibItem>();

        private void Awake()
        {
            Item.gameObject.SetActive(false);
            if (AddItemBtn)
            {
                AddItemBtn.onClick.AddListener(OnAddItemBtn);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            Clear();
        }

        public void Show(List<GroupBlockUserDataItem> items)
        {
            gameObject.SetActive(true);
            _data = items;
            Clear();
            InitData();
        }

        /// <summary>
        /// Returns true and takes over newData when nothing was stored, the counts differ or a
        /// stored Thumb is missing from newData. Only whether each Thumb is present is checked, so
        /// stored [a, b] against new [b, a] gives false, and so does stored [a, a] against new [a,
        /// b].
        /// </summary>
        private bool NeedClearLast(List<GroupBlockUserDataItem> newData)
        {
            if (_data == null)
            {
                _data = new List<GroupBlockUserDataItem>(newData);
                return true;
            }

            if (_data.Count != newData.Count)
            {
                _data.Clear();
                _data.AddRange(newData);
                return true;
            }

            for (int i = 0; i < _data.Count; i++)
            {
                if (!HasSameImage(_data[i].Thumb,newData))
                {
                    _data.Clear();
                    _data.AddRange(newData);
                    return true;
                }
            }
            return false;
        }

        private bool HasSameImage(string name, List<GroupBlockUserDataItem> list)
        {
            foreach (GroupBlockUserDataItem item in list)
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
            foreach (GroupBlockUserDataItem data in _data)
            {
                PlayerShopSellLibItem item = Instantiate(Item, ItemContent);
                item.gameObject.SetActive(true);
                item.SetData(data);
                // Toggles are turned off and disabled, so tiles here cannot be selected; deleting
                // is the only action they report.
                item.toggle.enabled = false;
                item.toggle.isOn = false;
                item.DelBtn.gameObject.SetActive(true);
                item.DelEvent = OnDelItem;
                _itemList.Add(item);
            }
        }

        private void OnAddItemBtn()
        {
            OnAddAction?.Invoke();
        }

        private void OnDelItem(PlayerShopSellLibItem obj)
        {
            // Listeners hear about the delete before the tile is destroyed; _data itself is not
            // changed here.
            LibItemSelectEvent?.Invoke(obj.Data, false);
            _itemList.Remove(obj);
            Destroy(obj.gameObject);
        }

        private void OnSellLibSelect(GroupBlockUserDataItem obj, bool selected)
        {
            LibItemSelectEvent?.Invoke(obj, selected);
        }

        /// <summary>
        /// Destroys only the tracked tiles and empties the tracking list, so Show never stacks new
        /// tiles on old ones.
        /// </summary>
        public void Clear()
        {
            foreach (PlayerShopSellLibItem item in _itemList)
            {
                Destroy(item.gameObject);
            }

            _itemList.Clear();
        }
    }
}
