/*
 * Shows the list of adventure levels: one AdventureItem is cloned from the objItem template for
 * each configured level and filled with the player's progress from the server. Each time the panel
 * is shown, it sends an AdventureDataList request. The reply arrives in ProcessMessage, is indexed
 * by level id and passed to Reflash. Reflash writes the server counts into the config rows,
 * updates the items and, when IsResetPosition is set, replays a slide-in animation. Choosing an
 * item sends a play request. If it succeeds, the panel hides once the level has loaded and shows
 * again when the player quits, with IsResetPosition cleared so the list is not reset or
 * re-animated.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using Script.Config.ConfigData;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Module.Resource;
using Script.Net;
using Script.UI;
using Script.UILogic.Common;
using Script.UILogic.Component;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LevelLoader = Script.Manager.Level.LevelLoader;
using LevelPlayTrick = Script.Manager.Level.LevelPlayTrick;

namespace Script.UILogic.AdventureLevel
{
    public class AdventureLevelPanel : CommonPanel,INetCallbackHandler
    {
        public GameObject objItem;
        /// <summary>
        /// Clones of objItem, where item i pairs with datas.Datas[i]; Reflash relies on this index
        /// pairing.
        /// </summary>
        private List<AdventureItem> objectList = new List<AdventureItem>();
        public Button closeBtn;
        private AdventureLevelConfigData datas;
        /// <summary>
        /// The item whose level was most recently started.
        /// </summary>
        private AdventureItem _currentUsedItem;
        public ScrollRect scrollRect;
        int activeCount;
        /// <summary>
        /// RectTransforms of the items that were active after the last Reflash, in list order; the
        /// slide-in moves only these.
        /// </summary>
        private List<RectTransform> activeRectTransfroms = new List<RectTransform>();
        /// <summary>
        /// Base tween time in seconds: item i of the slide-in moves for detalTime * (i + 2)
        /// seconds.
        /// </summary>
        float detalTime = 0.15f;
        /// <summary>
        /// Only the first moveCount active items are tweened or pre-positioned; the rest stay
        /// wherever the grid places them.
        /// </summary>
        int moveCount = 5;
        /// <summary>
        /// step is the number of cells that do not fit in the viewport, and singleStep is one
        /// cell's share of the normalized scroll range.
        /// </summary>
        float step;
        float singleStep;
        private GridLayoutGroup gridLayoutGroup;
        private Coroutine effectCoroutine;
        /// <summary>
        /// Server records keyed by gameLevelId and rebuilt on every reply; when an id repeats, the
        /// first record is kept.
        /// </summary>
        private Dictionary<int,AdventureLevelCallbackMessage> adventureLevelsDic = new Dictionary<int, AdventureLevelCallbackMessage>();
        private List<AdventureLevelCallbackMessage> adventureLevelCallbackMessages;

        /// <summary>
        /// When true, showing the panel replays the slide-in and hiding it pre-positions the items;
        /// it is cleared while a level started from here runs and set again on close.
        /// </summary>
        private bool IsResetPosition = true;

        /// <summary>
        /// Sum of rareNum over every configured level that has a server record; commonTotalNum is
        /// the same sum for commonNum, and every item receives both.
        /// </summary>
        private int rareTotalNum;

        private int commonTotalNum;


        public List<PageToggle> pageToggles;
        //组件会在打开界面时初始化一次
        protected override void OnInited()
        {
            base.OnInited();
            closeBtn.onClick.AddListener(OnClose);
            

            datas = DataConfigManager.GetInstance().GetAdventureLevelConfigData();
            objItem.SetActive(false);

            // Found even while inactive; the slide-in switches this layout off so items can be
            // moved by hand.
            gridLayoutGroup = scrollRect.GetComponentInChildren<GridLayoutGroup>(true);


            // Registering makes ProcessMessage receive replies for the command returned by
            // GetCmdId.
            NetManager.GetInstance().RegisterHandler(this);



            // The first page starts selected, and OnToggleClick keeps it that way.
            pageToggles[0].isOn = true;
            pageToggles[0].id = 0;

            pageToggles[0].onClickEvent.AddListener(OnToggleClick);

            pageToggles[1].id = 1;
            pageToggles[1].isOn = false;

            pageToggles[1].onClickEvent.AddListener(OnToggleClick);
            
            

            IsResetPosition = true;
            InitObj();
            // Every clone starts hidden; afterwards, the SetData calls in Reflash decide which
            // ones are visible.
            foreach (var item in objectList)
            {
                item.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only page 0 can be selected: clicking it keeps it on, while clicking page 1 turns that
        /// toggle back off and shows an alert by key.
        /// </summary>
        private void OnToggleClick(int arg0)
        {
            if (arg0 == 0)
            {
                pageToggles[0].isOn = true;
                return;
            }
            pageToggles[1].isOn = false;
            Alert.ShowWithKey("adventure_ expect");
        }

        public int GetRareTotalNum()
        {
            return rareTotalNum;
        }

        public int GetCommonTotalNum()
        {
            return commonTotalNum;
        }

        void OnScrollChange(Vector2 arg0)
        {
           
        }

        /// <summary>
        /// Moves three cells' worth of scroll, clamped to 0..1; for example, with singleStep 0.2
        /// one press moves 0.6.
        /// </summary>
        void OnLeft()
        {
            scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition - 3 * singleStep);
            OnScrollChange(new Vector2(scrollRect.horizontalNormalizedPosition,0));
        }

        void OnRight()
        {
            scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(scrollRect.horizontalNormalizedPosition + 3 * singleStep);
            OnScrollChange(new Vector2(scrollRect.horizontalNormalizedPosition, 0));
        }

        /// <summary>
        /// Counts the cells that overflow the viewport, treating one cell as cellSize.x plus half
        /// of spacing.x. For a 1000-wide view with 200-wide cells and spacing 40, 1000 / 220 ≈ 4.55
        /// cells fit; with 10 active items, step ≈ 5.45 and singleStep ≈ 0.18. When everything
        /// fits, step is zero or less and singleStep keeps its earlier value.
        /// </summary>
        void GetSetp()
        {
            float viewWidth = scrollRect.GetComponent<RectTransform>().rect.width;

            step = activeCount - ( viewWidth/(gridLayoutGroup.spacing.x/2+gridLayoutGroup.cellSize.x));
            if (step > 0)
            {
                singleStep = 1 / step;//每次滚动的量
            }
        }
        
        /// <summary>
        /// Hide runs before the flag is set, so OnHide acts on the earlier value and the reset
        /// applies only to the next show.
        /// </summary>
        void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.RETURN);
            Hide();
            IsResetPosition = true;
            _panelController.ShowPanel<StartGamePanel>();
            ResourceModule.ClearUIImageCache();
        }

        protected override void OnKeyClose()
        {
            OnClose();
        }


        /// <summary>
        /// 初始化组件
        /// </summary>
        void InitObj()
        {
            // Creates one clone per config row, wires its play event and gives it that row with
            // zero totals; once the list is as long as the config, it does nothing.
            int i = 0;
            while (objectList.Count < datas.Datas.Count)
            {
                var obj = GameObject.Instantiate(objItem, objItem.transform.parent);
                obj.SetActive(true);
                var scrip = obj.GetComponent<AdventureItem>();
                scrip.PlayAdventureLevelEvent += OnPlayAdventure;
                if (!objectList.Contains(scrip))
                {
                    objectList.Add(scrip);
                }
                scrip.SetData(datas.Datas[i], 0, 0, 0);
                i++;
            }
        }


        /// <summary>
        /// Runs after each server reply in three passes: sum the totals, push data into each item,
        /// then collect the visible items. The totals must be complete before the second pass
        /// because every item receives them.
        /// </summary>
        private void Reflash()
        {
            rareTotalNum = 0;
            commonTotalNum = 0;

            // Creates any missing items the same way InitObj does, but without setting data; the
            // loop below fills them in.
            while (objectList.Count<datas.Datas.Count)
            {
                var obj = GameObject.Instantiate(objItem, objItem.transform.parent);
                obj.SetActive(true);
                var scrip = obj.GetComponent<AdventureItem>();
                scrip.PlayAdventureLevelEvent += OnPlayAdventure;
                if (!objectList.Contains(scrip))
                {
                    objectList.Add(scrip);
                }
            }


            for (int i = 0; i < objectList.Count; i++)
            {
                if (i<datas.Datas.Count)
                {
                    // LevelId is a string in the config and is parsed to the int key the server
                    // uses; int.Parse throws if the id is not numeric.
                    var servidata = GetSeverData(int.Parse(datas.Datas[i].LevelId));
                    if (servidata!=null)
                    {
                        rareTotalNum += servidata.rareNum;
                        commonTotalNum += servidata.commonNum;
                    }
                }
            }


            for (int i = 0; i < objectList.Count; i++)
            {
                if (i<datas.Datas.Count)
                {
                    var servidata = GetSeverData(int.Parse(datas.Datas[i].LevelId));
                    if (servidata == null)
                    {
                        objectList[i].SetData(null,0,0,0);
                       
                    }
                    else
                    {
                        // The server values are written into the shared config row; schedule is a
                        // percentage, so 75 becomes a Process of 0.75.
                        datas.Datas[i].CurrentRareItemNum = servidata.rareNum;
                        datas.Datas[i].CurrentCommonItemNum = servidata.commonNum;
                        datas.Datas[i].Process = servidata.schedule / 100.0f;
                        objectList[i].SetData(datas.Datas[i], rareTotalNum, commonTotalNum,servidata.money);
                    }
                }
                else
                {
                    objectList[i].SetData(null,0,0,0);
                }
                
            }

            // Active state is read only after SetData, so only the items it leaves visible count
            // for scrolling and animation.
            activeCount = 0;
            activeRectTransfroms.Clear();
            foreach (var item in objectList)
            {
                if (item.gameObject.activeSelf)
                {
                    activeCount++;
                    activeRectTransfroms.Add(item.GetComponent<RectTransform>());
                }
            }
            if (IsResetPosition)
            {
                ResetPosition();
            }
           
        }

        /// <summary>
        /// Jumps to the start of the list, recomputes the scroll step from the new active count,
        /// and starts the slide-in.
        /// </summary>
        private void ResetPosition()
        {
            scrollRect.horizontalNormalizedPosition = 0.0f;
            GetSetp();
            PlayeEffect();
            OnScrollChange(new Vector2(0, 0));
        }
        public void PlayeEffect()
        {
            effectCoroutine = StartCoroutine(Play());
        }

        /// <summary>
        /// Runs while hiding: with layout and scrolling off, it places the first moveCount items at
        /// their slide-in start positions and deactivates them.
        /// </summary>
        private void ResetPostion()
        {
            scrollRect.enabled = false;
            gridLayoutGroup.enabled = false;
            
            {
                for (int i = 0; i < Math.Min(moveCount, activeRectTransfroms.Count); i++)
                {

                    activeRectTransfroms[i].anchoredPosition =
                        new Vector2(
                            gridLayoutGroup.cellSize.x * (i + 1) + gridLayoutGroup.spacing.x * i + gridLayoutGroup.padding.left, 0);
                    activeRectTransfroms[i].gameObject.SetActive(false);
                }
            }
                
        }

        /// <summary>
        /// Places item i at cellSize.x*(i+1) + spacing.x*i + padding.left and tweens it one cell
        /// width to the left. For example, with cell 200, spacing 40 and padding 20, item 2 starts
        /// at 700 and reaches 500 after 0.6 s.
        /// </summary>
        void DoMove()
        {
            for (int i = 0; i < Math.Min(moveCount, activeRectTransfroms.Count); i++)
            {
                
                    activeRectTransfroms[i].anchoredPosition =
                        new Vector2(
                            gridLayoutGroup.cellSize.x * (i + 1) + gridLayoutGroup.spacing.x * i + gridLayoutGroup.padding.left, 0);
                    activeRectTransfroms[i].DOAnchorPosX(activeRectTransfroms[i].anchoredPosition.x - gridLayoutGroup.cellSize.x, detalTime * (i + 2),false);
            }
        }

        /// <summary>
        /// Grid layout and scrolling stay off while items are moved by hand, so the grid cannot
        /// override their positions. Every active item is resized to one cell and placed at
        /// cellSize.x*(i+1) + spacing.x*i; DoMove runs after one fixed update, and after detalTime
        /// per animated item the grid and scrolling are switched back on.
        /// </summary>
        IEnumerator Play()
        {
            scrollRect.enabled = false;
            gridLayoutGroup.enabled = false;
            for (int i = 0; i < activeRectTransfroms.Count; i++)
            {

                activeRectTransfroms[i].sizeDelta = gridLayoutGroup.cellSize;
                activeRectTransfroms[i].anchoredPosition =
                    new Vector2(gridLayoutGroup.cellSize.x * (i+1)+gridLayoutGroup.spacing.x*i,0);
            }
            yield return new WaitForFixedUpdate();
             DoMove();
            // For example, with 8 active items, at most 5 are animated, so this waits 0.15 * 5 =
            // 0.75 s.
            yield return new WaitForSeconds(detalTime * Math.Min(moveCount, activeRectTransfroms.Count));
            gridLayoutGroup.enabled = true;
            scrollRect.enabled = true;
        }

        /// <summary>
        /// Asks the server whether the item's level may be played. On success, it loads the level
        /// with the item's data and listens for the level's init and quit events, each of which is
        /// removed when it fires. On refusal, the item's play state is reset and, for a non-zero
        /// code, an error alert is shown with a fallback key.
        /// </summary>
        void OnPlayAdventure(AdventureItem item)
        {
            new LevelPlayRequest(item.GetData().Id).Send((canPlay, message) =>
            {
                if (canPlay)
                {
                    _currentUsedItem = item;
                    LevelManager.GetInstance().PlayLevel(LevelLoader.LevelType.Internal, _currentUsedItem.GetData().LevelId, new LevelPlayTrick.LevelPlayAdventureTrick(item.GetData()));
                    LevelManager.GetInstance().LevelPlayQuitEvent += OnQuit;
                    LevelManager.GetInstance().LevelPlayInitedEvent+= OnLevelInited;
                    // Cleared so that hiding for the level keeps the items in place and returning
                    // does not replay the slide-in.
                    IsResetPosition = false;
                }
                else
                {
                    item.ResetPlay();
                    if (message != 0)
                    {
                        Alert.ShowWithKey(NetError.GetErrorMessageKey(message, "system_exception"));
                    }
                }
            });
        }

        /// <summary>
        /// The panel hides only once the level is ready, so the list stays visible while the level
        /// loads.
        /// </summary>
        void OnLevelInited()
        {
            Hide();
            LevelManager.GetInstance().LevelPlayInitedEvent -= OnLevelInited;
        }
        void OnQuit()
        {
            // Removed before showing so that the next level start, which subscribes again, does
            // not call this twice.
            LevelManager.GetInstance().LevelPlayQuitEvent -= OnQuit;
            Show();
        }

        /// <summary>
        /// Stops any running slide-in and turns the grid back on so it is not left disabled
        /// mid-animation. The init handler is also removed, so hiding before the level is ready
        /// drops it.
        /// </summary>
        protected override void OnHide()
        {
            gridLayoutGroup.enabled = true;
            
            
            if (effectCoroutine != null)
            {
                StopCoroutine(effectCoroutine);
                effectCoroutine = null;
            }   
            base.OnHide();
            if (IsResetPosition)
            {
                ResetPostion();
            }
            
            LevelManager.GetInstance().LevelPlayInitedEvent -= OnLevelInited;
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Every show requests the list again, and the reply comes back through ProcessMessage.
            NetManager.GetInstance().SendCmdRequest(new AdventureDataListMessage());
        }

        public CmdId GetCmdId()
        { 
            return CmdId.AdventureDataList;
        }

        /// <summary>
        /// Returns false for every error code.
        /// </summary>
        public bool ProcessError(int code, string errorMessage)
        {
            return false;
        }

        /// <summary>
        /// Clears the previous data, then reads the "result" array; if that fails, the panel closes
        /// without refreshing. A null or empty result still runs Reflash, which then gives every
        /// item null data and leaves both totals at zero.
        /// </summary>
        public void ProcessMessage(JToken jsonData)
        {
            adventureLevelsDic.Clear();
            adventureLevelCallbackMessages?.Clear();
            try
            {
                adventureLevelCallbackMessages = jsonData["result"].ToObject<List<AdventureLevelCallbackMessage>>();
            }
            catch (Exception)
            {
                OnClose();
                return;
            }
            if (adventureLevelCallbackMessages!=null&&adventureLevelCallbackMessages.Count>0)
            {
                foreach (var i in adventureLevelCallbackMessages)
                {
                    if (!adventureLevelsDic.ContainsKey(i.gameLevelId))
                    {
                        adventureLevelsDic.Add(i.gameLevelId,i);
                    }
                }
            }
                Reflash();
        }

        /// <summary>
        /// Returns null for any level the server did not report.
        /// </summary>
        public AdventureLevelCallbackMessage GetSeverData(int id)
        {
            if (adventureLevelsDic.ContainsKey(id))
            {
                return adventureLevelsDic[id];
            }

            return null;
        }
    }
}
