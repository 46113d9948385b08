/*
 * Provides shared list behaviour for remote level panels: items are cloned from a hidden template
 * into `Content`, tracked in `_itemList`, and refilled page by page from server replies. Drag
 * events from `MyScrollRect` decide whether a pull past the top or bottom edge counts as a refresh
 * gesture. The `loading` and `reflash` events let an owner show indicators. Showing a panel resets
 * the page and calls the `Reflash` hook; `Reflash`, `UpReflash` and `DownReflash` are empty in
 * this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Script.Config;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Net;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ConfigData = Script.Config.ConfigData;

namespace Script.UILogic.RemoteLevel
{
    /// <summary>
    /// Integer list-type codes; they are passed as the type argument and stored in each item's
    /// `LevelItemType`.
    /// </summary>
    public class RemoteLevelType
    {
        public const int LELELLIST = 0;
        public const int UPLOAD = 1;//最新关卡
        public const int PLAYED = 2;//上架的
        public const int TAG = 3;//标签
        public const int DIFFICULTY = 4;//难度
        public const int MUSIC = 5;//音乐
        public const int PLAYER = 6;//玩家的关卡
        public const int LIKED = 7;//我点赞的关卡
        public const int FOCUS = 8;//精选
    }
    public class RemoteLevelListBase : MonoBehaviour
    {
        public RemoteLevelListItemBase Item;
        public RectTransform Content;
        public MyScrollRect scrollRect;

        /// <summary>
        /// Page number of the latest server reply; page 0 replaces the list, while later pages
        /// append or overwrite.
        /// </summary>
        protected int currentPage;
        protected int maxPage;
        /// <summary>
        /// Count of active items whose data status is 0; `OnDrag` derives its pull threshold from
        /// it.
        /// </summary>
        protected int visableCount;

        protected readonly List<RemoteLevelListItemBase> _itemList = new List<RemoteLevelListItemBase>();

        protected bool IsReflash;
        protected bool isUp;
        /// <summary>
        /// Upper bound on kept items; when exceeded, the oldest items at the front are destroyed.
        /// </summary>
        private int maxCount = 100;
        //下拉系数
        private float dropDownCoefficient = 0.5f;

        /// <summary>
        /// Raised with true or false to ask the owner to show or hide indicators; raised only when
        /// there is a subscriber.
        /// </summary>
        public event Action<bool> loading;
        public event Action<bool> reflash;
        private void Awake()
        {
            OnInit();
        }

        /// <summary>
        /// Linear search that returns the first item with a matching id, or null.
        /// </summary>
        public RemoteLevelListItemBase GetItem(string id)
        {
            foreach (var item in _itemList)
            {
                if (item.GetId() == id)
                {
                    return item;
                }
            }
            return null;
        }

        protected virtual void OnInit()
        {
            // The template stays inactive; clones made by `Instantiate` copy its inactive state.
            Item.gameObject.SetActive(false);

            if (scrollRect == null)
            {
                scrollRect = GetComponent<MyScrollRect>();
            }
            scrollRect.OnBeginDragEvent += OnBeiginDrag;
            scrollRect.OnDragEvent += OnDrag;
            scrollRect.OnEndDragEvent += OnEndDrag;
            scrollRect.onValueChanged.AddListener(OnScrollValueChange);
        }

        /// <summary>
        /// A negative vertical position means the content is pulled past the bottom, and each such
        /// scroll change calls `DownReflash`.
        /// </summary>
        private void OnScrollValueChange(Vector2 arg0)
        {
            if (arg0.y < 0)
            {
                DownReflash();
            }
        }

        protected void OnBeiginDrag()
        {
            IsReflash = false;
        }

        /// <summary>
        /// Only an upward pull acts on release; a downward pull sets `IsReflash` but does nothing
        /// here.
        /// </summary>
        protected virtual void OnEndDrag()
        {
            if (IsReflash)
            {
                IsReflash = false;
                if (isUp)
                {
                    UpReflash();
                    SetReflash(false);
                }
            }
        }
        protected virtual void OnDrag()
        {
            // The margin beyond an edge is `dropDownCoefficient` divided by `visableCount`. For
            // example, 5 visible items give a top threshold of 1 + 0.2 × 0.5 = 1.1 and a bottom
            // threshold of -0.1; with none visible the margin is 0.05.
            if (scrollRect.normalizedPosition.y >= 1f + (visableCount > 0 ? (1f / visableCount) * this.dropDownCoefficient : 0.1f * this.dropDownCoefficient))
            {
                IsReflash = true;
                isUp = true;
                SetReflash(true);
                SetLoading(true);
            }
            else if (scrollRect.normalizedPosition.y <= -(visableCount > 0 ? (1f / visableCount) * this.dropDownCoefficient : 0.1f * this.dropDownCoefficient))
            {
                IsReflash = true;
                isUp = false;
                SetLoading(true);
            }
        }

        protected virtual void SetLoading(bool isShow)
        {
            if (loading != null)
            {
                loading(isShow);
            }
        }

        protected virtual void SetReflash(bool isShow)
        {
            if (reflash != null)
            {
                reflash(isShow);
            }
        }

        /// <summary>
        /// Rebuilds synchronously: destroys every item, then clones one item per entry.
        /// </summary>
        public void SetList(int type, List<RemoteLevelInfo> listData)
        {
            Clear();
            AddList(type, listData);
            CheckBright();
        }

        public  void ResetVerticalPostion()
        {
            if (scrollRect)
            {
                scrollRect.verticalNormalizedPosition = 1;
            }
        }
        /// <summary>
        /// Page 0 reuses existing items in place, cloning new ones only when the list is short and
        /// waiting a frame after each; extra items are deactivated. `maxPage` is the ceiling of
        /// `totalNum` over `pageSize`, so 45 over 20 gives 2 + 1 = 3.
        /// </summary>
        IEnumerator ISetList(GetRemoteLevelCallbackMessage data)
        {
            currentPage = data.pageNo;
            if (data.pageNo == 0)
            {
                if (data.datas == null || data.datas.Count == 0)
                {
                    foreach (RemoteLevelListItemBase item in _itemList)
                    {
                        item.gameObject.SetActive(false);
                    }
                    maxPage = 0;
                    visableCount = 0;
                }
                else
                {
                    maxPage = data.totalNum / data.pageSize + (data.totalNum % data.pageSize == 0 ? 0 : 1);
                    // Stops at `maxCount`, so a first page longer than 100 entries shows only its
                    // first 100.
                    for (int i = 0; i < maxCount; i++)
                    {
                        if (i < data.datas.Count)
                        {
                            if (i < _itemList.Count)
                            {
                                _itemList[i].LevelItemType = data.type;
                                _itemList[i].SetData(data.datas[i]);
                            }
                            else
                            {
                                AddItem(data.type, data.datas[i]);
                                yield return new WaitForEndOfFrame();
                            }
                        }
                        else
                        {
                            if (i < _itemList.Count)
                            {
                                _itemList[i].gameObject.SetActive(false);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    // Trims from the front down to `maxCount`, destroying the oldest objects
                    // first.
                    if (_itemList.Count > maxCount)
                    {
                        for (int i = 0; i < _itemList.Count - maxCount; i++)
                        {
                            Destroy(_itemList[i].gameObject);
                        }
                        _itemList.RemoveRange(0, _itemList.Count - maxCount);
                    }
                }
            }
            else
            {
                if (data.datas != null && data.datas.Count != 0)
                {
                    // For example, page 2 of size 20 with 10 entries reaches item 50. With 45
                    // existing items, all 10 entries are appended; otherwise items 40 to 49 are
                    // overwritten in place.
                    if ((data.pageNo) * data.pageSize + data.datas.Count > _itemList.Count)
                    {
                        AddList(data.type, data.datas);
                        yield return new WaitForEndOfFrame();
                    }
                    else
                    {
                        for (int i = data.pageNo * data.pageSize, j = 0; i < data.pageNo * data.pageSize + data.datas.Count; i++, j++)
                        {
                            _itemList[i].SetData(data.datas[j]);
                        }
                    }
                }
                maxPage = data.totalNum / data.pageSize + (data.totalNum % data.pageSize == 0 ? 0 : 1);
                if (_itemList.Count > maxCount)
                {
                    // Here surplus entries leave the list and their objects are destroyed.
                    for (int i = 0; i < _itemList.Count - maxCount; i++)
                    {
                        Destroy(_itemList[i].gameObject);
                    }
                    _itemList.RemoveRange(0, _itemList.Count - maxCount);
                }
            }
            yield return new WaitForEndOfFrame();
            visableCount = 0;
            for (int i = 0; i < _itemList.Count; i++)
            {
                if (_itemList[i].GetData() != null && _itemList[i].GetData().status == 0 && _itemList[i].gameObject.activeSelf)
                {
                    visableCount++;
                }
            }
            yield return new WaitForEndOfFrame();
            CheckBright();
            // Coroutines cannot start on an inactive object, so relayout is skipped while the
            // panel is hidden.
            if (gameObject.activeInHierarchy)
                StartCoroutine(ReLayout());
        }
        /// <summary>
        /// Does nothing while the panel is inactive, so a reply arriving then is dropped.
        /// </summary>
        public void SetList(GetRemoteLevelCallbackMessage data)
        {
            if (gameObject.activeInHierarchy)
                StartCoroutine(ISetList(data));
        }
        /// <summary>
        /// Turning each `ContentSizeFitter` off for a frame and back on makes it recompute the size
        /// after the items changed.
        /// </summary>
        IEnumerator ReLayout()
        {
            yield return null;
            ContentSizeFitter fitter = Content.GetComponent<ContentSizeFitter>();
            if (fitter)
            {
                fitter.enabled = false;
                yield return null;
                fitter.enabled = true;
            }
            fitter = scrollRect.content.GetComponent<ContentSizeFitter>();
            if (fitter)
            {
                fitter.enabled = false;
                yield return null;
                fitter.enabled = true;
            }
        }
        private void CheckBright()
        {
        }
        /// <summary>
        /// Toggle listener: turning on plays a click, shows the panel, reloads from page 0 and
        /// scrolls to the top; turning off only deactivates it.
        /// </summary>
        public void OnActive(bool isOn)
        {
            if (isOn)
            {
                AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
                OnShow();
                ResetVerticalPostion();
            }
            else
            {
                OnHide();
            }
        }
        protected virtual void OnShow()
        {
            gameObject.SetActive(true);
            currentPage = 0;
            Reflash();
        }

        protected virtual void OnHide()
        {
            gameObject.SetActive(false);
        }

        public void AddList(int type, List<RemoteLevelInfo> listData)
        {
            if (listData == null)
            {
                return;
            }
            foreach (var item in listData)
            {
                AddItem(type, item);
            }
        }

        /// <summary>
        /// `SetParent` with `false` keeps the clone's local layout values under `Content` instead
        /// of its world position.
        /// </summary>
        public void AddItem(int type, RemoteLevelInfo remoteLevelInfo)
        {
            RemoteLevelListItemBase remoteLevelListItem = Instantiate(Item);
            remoteLevelListItem.LevelItemType = type;
            remoteLevelListItem.SetData(remoteLevelInfo);
            remoteLevelListItem.transform.SetParent(Content, false);
            _itemList.Add(remoteLevelListItem);
        }

        /// <summary>
        /// Removes only the first item with the id; `DestroyImmediate` destroys its object within
        /// this call.
        /// </summary>
        public void RemoveItemById(string id)
        {
            RemoteLevelListItemBase deleteItem = null;
            foreach (RemoteLevelListItemBase item in _itemList)
            {
                if (item.GetId() == id)
                {
                    deleteItem = item;
                    break;
                }
            }
            if (deleteItem != null)
            {
                DestroyImmediate(deleteItem.gameObject);
                _itemList.Remove(deleteItem);
            }
        }

        /// <summary>
        /// Destroys every item object immediately, then empties the list.
        /// </summary>
        protected void Clear()
        {
            foreach (var item in _itemList)
            {
                DestroyImmediate(item.gameObject);
            }
            _itemList.Clear();
        }

        protected virtual void Reflash()
        {

        }

        protected virtual void UpReflash()
        {

        }

        protected virtual void DownReflash()
        {

        }
    }
}
