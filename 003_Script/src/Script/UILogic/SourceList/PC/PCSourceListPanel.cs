/*
 * Runs the editor's source palette: a row of page tabs and a grid of draggable source cells that
 * the user clicks to choose what to place. Tabs come from the source page config plus fixed pages
 * (10000, 10001, 10002, 10003, 10004, and 9999 for official materials), and OnPageClick rebuilds
 * one shared pool of PCResourceDragItem cells for the chosen page. Clicking a cell sends a
 * PCResourceDragItemEvent through the UI event center, and right-clicking opens a shared
 * RightClickSourceInfo whose delete and favorite callbacks depend on the current page. Cells are
 * filtered by pick toggles (PickType) and by the current level mode, and the resulting line count
 * drives button scrolling. The panel height can be changed in whole grid-line steps by dragging,
 * moving the scroll view, title and bottom bar together. OnInited wires everything, but the tabs
 * are only built in OnLogin, once an account is logged in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Script;
using Script.Config.ConfigData;
using Script.GameEditor.EditorAction;
using Script.GameEditor.Operation;
using Script.GameEditor.Operation.Params;
using Script.GameEditor.Operation.Params.CustomParams;
using Script.GameEditor.Operation.State;
using Script.Events;
using Script.Events.GameEditEvent;
using Script.Events.UIEvent;
using Script.Manager;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Storage;
using Script.Manager.Storage.UserStorage;
using Script.Module;
using Script.Module.Storage.UserStorage;
using Script.Module.Account;
using Script.Module.Stage;
using Script.Module.Stage.StageBackground;
using Script.UILogic.Common;
using Script.UILogic.MainUILogic;
using Script.UILogic.PlayerShop;
using Script.UILogic.Tips;
using UgcCore.DataCore;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Script.UILogic.SourceList.PC
{
    /// <summary>
    /// Grid state rules: pCResourceDragItems is only ever appended to, cells are reused by index,
    /// and column holds the number of filled grid lines (count / maxRow rounded up) after every
    /// rebuild or filter pass.
    /// </summary>
    public class PCSourceListPanel : MainUI
    {
        #region Def

        /// <summary>
        /// Page id of the official materials tab, kept below the 10000-range fixed pages; it is
        /// both a key in _pageToggles and a case label in OnPageClick and OnRightClick.
        /// </summary>
        private const int officalStoreMaterialsId = 9999;
        /// <summary>
        /// Minimum number of groupable selected objects needed before OnLibrariesClick saves a
        /// group; it is also passed as the COUNT argument of the prompt text.
        /// </summary>
        private const int GROUP_BLOCK_COUNT_MIN = 1;
        /// <summary>
        /// OnLibrariesClick refuses to save when the stored group list already holds more entries
        /// than this.
        /// </summary>
        private const int GROUP_BLOCK_COUNT_MAX = 300;
        /// <summary>
        /// Largest allowed width or height of the selection's bounding box, after each side is
        /// rounded up to a whole number.
        /// </summary>
        private const int GROUP_BLOCK_SIZE_MAX = 20;

        /// <summary>
        /// Tabs keyed by page id. OnPageClick indexes this directly, so any id passed to it must
        /// already have a tab or the lookup throws.
        /// </summary>
        private Dictionary<int, PageToggle> _pageToggles = new Dictionary<int, PageToggle>();

        /// <summary>
        /// -1 means no page is shown. Handlers set it to -1 before calling OnPageClick so that
        /// clicking the same id rebuilds the grid instead of only re-highlighting the tab.
        /// </summary>
        private int _currentPage = -1;
        /// <summary>
        /// Pool of every grid cell created so far, in the same order as the grid's children;
        /// CreateListItem and AddItem reuse cells by index.
        /// </summary>
        private List<PCResourceDragItem> pCResourceDragItems = new List<PCResourceDragItem>();

        public Scrollbar scrollbar;
        public PageToggle commonXToggle;
        public PCResourceDragItem pCResourceDragItem;
        public ScrollRect scrollRect;
        /// <summary>
        /// Cells per grid line, read from the grid's GridLayoutGroup.constraintCount in OnInited
        /// when not set; every line count divides by it, so it must be non-zero before any list is
        /// built.
        /// </summary>
        private int maxRow;

        /// <summary>
        /// Source page config, loaded in OnLogin; page builders read page ids and item data from
        /// it.
        /// </summary>
        private EditSourcePageListData _sourcePageListData;

        #endregion

        public Button upBtn;
        public Button downBtn;
        /// <summary>
        /// Scratch list reused by UpdataView and CreatListBySourcePageId, cleared rather than
        /// reallocated on each rebuild.
        /// </summary>
        private List<EditSourcePageItemData> datas;

        /// <summary>
        /// Normalized scroll position saved by OnDown so it can be restored after the resize
        /// changes the viewport.
        /// </summary>
        private float currentPostion;
        public Toggle pickShowToggle;
        public Sprite librarySprite;
        public Sprite storeSprite;
        public PageToggle modelToggle;
        /// <summary>
        /// Custom image data taken from CustomModulePanel in OnCustom, OnFavorites and
        /// DeleteFavorites; ItemClick, OnDrawNewObject, DeleteCustomBlock and AddFavorites read it
        /// for custom image cells, so it must have been loaded by one of those pages first.
        /// </summary>
        private UserCustomImageData userCustomImageData;
        private CustomModelListConfigData customModelListConfigData;
        /// <summary>
        /// Shown together with child 1 of the tab row when the model display mode is on; see
        /// OnModelChange.
        /// </summary>
        public RectTransform modelObj;

        private void CloseRightInfo()
        {
            if (sourceInfo)
            {
                sourceInfo.OnClose();
            }
        }

        /// <summary>
        /// Going into play from the editor drops the highlighted cell so no placement stays armed.
        /// </summary>
        protected override void OnEditPlayState()
        {
            base.OnEditPlayState();
            ResetLastClickItem();
        }

        /// <summary>
        /// Returning to edit also re-syncs the official materials tab, because the shop module's
        /// list may have changed in the meantime.
        /// </summary>
        protected override void OnEditState()
        {
            base.OnEditState();
            ResetLastClickItem();
            UpdateOfficalStoreMaterials();
        }

        /// <summary>
        /// Closes the previous cell's toggle and forgets it. Every new selection calls this first,
        /// so at most one cell is highlighted.
        /// </summary>
        private void ResetLastClickItem()
        {
            if (lastClickItme != null)
            {
                lastClickItme.CloseToggle();
                lastClickItme = null;
            }
        }

        /// <summary>
        /// Default click handler for config, all, favorites and official pages. It closes the
        /// right-click popup, makes this cell the selection and tells the editor which source to
        /// place. On the custom page (PageId 10000) the cell's type decides the payload, and an
        /// unknown type sends nothing while still leaving the cell selected.
        /// </summary>
        protected void ItemClick(PCResourceDragItem dragItem)
        {
            if (sourceInfo)
            {
                sourceInfo.OnClose();
            }

            ResetLastClickItem();

            lastClickItme = dragItem;


            if (dragItem.ItemData.PageId == 10000)
            {
                CustomType type = dragItem.ItemData.type;
                switch (type)
                {
                    case CustomType.Image:
                    {
                        // For custom images, parameters holds the UserCustomImageData id set in
                        // OnCustom or OnFavorites; it is turned back into an int through ToString
                        // and int.Parse.
                        int tId = int.Parse(dragItem.ItemData.parameters.ToString());
                        UserCustomImageDataItem customImageData = userCustomImageData.GetData(tId);
                        CustomSkinDrawParams csdp = new CustomSkinDrawParams();
                        csdp.Size = new Vector2(customImageData.width, customImageData.height);
                        csdp.ImageRelativePath = customImageData.path;
                        csdp.ImageSrcID = customImageData.id;
                        PCResourceDragItemEvent pCResource =
                            new PCResourceDragItemEvent(dragItem.ItemData.SrcId, true, null, csdp);
                        // CustomDraw tells the receiver to draw with the skin params above instead
                        // of the plain source id.
                        pCResource.DrawMode = BlockDrawMode.CustomDraw;
                        _uiEventCenter.DispatchEvent(pCResource);
                        break;
                    }

                    case CustomType.Voice:
                        _uiEventCenter.DispatchEvent(new PCResourceDragItemEvent(dragItem.ItemData.SrcId, true, null,
                            null));
                        break;

                    case CustomType.Other:
                        _uiEventCenter.DispatchEvent(new PCResourceDragItemEvent(dragItem.ItemData.SrcId, true, null,
                            null));
                        break;

                    default:
                        break;
                }
            }
            else
            {
                _uiEventCenter.DispatchEvent(new PCResourceDragItemEvent(dragItem.ItemData.SrcId, true, null,
                    null));
            }
        }

        /// <summary>
        /// Sends source id 0 with false so the editor stops placing. lastClickItme is cleared
        /// without calling CloseToggle, because the cell has already cancelled itself.
        /// </summary>
        protected void CancleClick(PCResourceDragItem dragItem)
        {
            if (sourceInfo)
            {
                sourceInfo.OnClose();
            }

            _uiEventCenter.DispatchEvent(new PCResourceDragItemEvent(0, false, null, null));
            lastClickItme = null;
        }

        /// <summary>
        /// One-time setup: hide templates, hook drag and scroll controls, register event listeners,
        /// measure the grid step, then build the tabs now or after login. pageConfigData is loaded
        /// before OnLogin runs because CreateToggle needs it.
        /// </summary>
        protected override void OnInited()
        {
            base.OnInited();

            // Both templates stay hidden; CreateToggle and CreateItem clone them and activate only
            // the clones.
            commonXToggle.gameObject.SetActive(false);
            pCResourceDragItem.gameObject.SetActive(false);
            scrollRectTransfrom = scrollRect.GetComponent<RectTransform>();
            // Both drag handles resize the panel live through MoveStep and snap it to a whole step
            // through CheckMenu when the drag ends.
            ItemDrag.MoveEvent = MoveStep;
            ItemDrag.DragEndEvent = CheckMenu;

            TopItemDrag.MoveEvent = MoveStep;
            TopItemDrag.DragEndEvent = CheckMenu;

            if (maxRow == 0)
            {
                maxRow = pCResourceDragItem.transform.parent.gameObject.GetComponent<GridLayoutGroup>()
                    .constraintCount;
            }

            _uiEventCenter.AddEventListener("custom_block_confirm", OnCustomBlockConfirm);
            _uiEventCenter.AddEventListener("player_shop_download_complete", OnNewPlayerShopItemBuy);
            _uiEventCenter.AddEventListener("player_shop_buy_official", OnPlayerShopBuyOfficial);
            scrollRect.verticalNormalizedPosition = 1;

            sourceUp.onClick.AddListener(OnSourceUp);
            sourceDown.onClick.AddListener(OnSourceDown);
            // Each pick toggle's id equals its list index; OnPickClick maps index i to PickType i
            // + 1 and treats index 3 as show-all.
            pickXTogglesDic.Clear();

            for (int i = 0; i < pickXToggles.Count; i++)
            {
                pickXToggles[i].id = i;
                pickXToggles[i].OnlyChangeState(false);
                pickXToggles[i].onClick = OnPickClick;
                pickXTogglesDic.Add(i, pickXToggles[i]);
            }

            // The pick bar is the parent of the first pick toggle, so the list needs at least one
            // entry.
            pickParent = pickXToggles[0].transform.parent.gameObject;
            currentPick = -1;
            _uiEventCenter.AddEventListener("_erase", OnStartErase);
            GameStateEdit.AddEditEvent("enter_state", OnMusicEditor);

            pickShowToggle.onValueChanged.AddListener(OnPickShow);
            // One step is one grid line: cell height plus vertical spacing. The panel's anchored y
            // may range from one step (limitMinY) to four steps (limitMaxY); for example cell 80
            // and spacing 10 give step 90, min 90, max 360.
            var grid = scrollRect.content.GetComponent<GridLayoutGroup>();
            stepLenght = grid.cellSize.y + grid.spacing.y;
            limitMaxY = 4 * stepLenght;
            limitMinY = stepLenght;
            LevelManager.GetInstance().LevelEditQuitEvent += OnEidtQuit;

            customModelListConfigData = DataConfigManager.GetInstance()
                .GetCustomModelListConfigData();

            modelToggle.onValueChanged.AddListener(OnModelChange);

            pageConfigData = DataConfigManager.GetInstance().GetPageConfigData();
            GameStateEdit.AddEditEvent("new_object_located", OnDrawNewObject);
            LevelManager.GetInstance().LevelEditInitedEvent += OnModeReflash;
            // Tabs depend on account-specific data, so they are built immediately when already
            // logged in, otherwise on the first LoginSuccessedEvent.
            if (_gameManager.GetModule<AccountModule>().HasLogin)
            {
                OnLogin();
            }
            else
            {
                _gameManager.GetModule<AccountModule>().LoginSuccessedEvent += OnLogin;
            }
        }

        /// <summary>
        /// Re-applies the level-mode and pick filters to the current grid; also runs when level
        /// editing is initialized, so cells match the new level's mode.
        /// </summary>
        private void OnModeReflash()
        {
            Reflash();
        }

        /// <summary>
        /// After a new object is placed, the selection normally stays armed for repeated placing.
        /// It is dropped when the cell's data has Unselect set, or when it is a custom image whose
        /// model type is Boss.
        /// </summary>
        private void OnDrawNewObject(CoreEvent obj)
        {
            if (obj is NewObjectDrawEvent && lastClickItme != null)
            {
                if (lastClickItme.ItemData.Unselect)
                {
                    CancleClick(lastClickItme);
                }
                else if (lastClickItme.ItemData.type == CustomType.Image)
                {
                    int id = int.Parse(lastClickItme.ItemData.parameters.ToString());
                    if (userCustomImageData.GetData(id).type == ModelType.Boss)
                    {
                        CancleClick(lastClickItme);
                    }
                }
            }
        }

        /// <summary>
        /// arg0 true is the model display mode. The loop starts at child index 1, so child 0 is
        /// never changed. With arg0 true only child 1 stays visible and every later child is
        /// hidden, while with arg0 false every child from 1 on is shown. The mode is then stored as
        /// EditDisplayMode (0 for true, 1 for false), which CreateToggles reads back.
        /// </summary>
        private void OnModelChange(bool arg0)
        {
            // modelObj is moved to the end first, so with arg0 true the loop hides it too; it is
            // re-activated just below, leaving it visible next to child 1.
            modelObj.SetAsLastSibling();
            for (int i = 1; i < commonXToggle.transform.parent.childCount; i++)
            {
                if (arg0)
                {
                    if (i < 2)
                    {
                        commonXToggle.transform.parent.GetChild(i).gameObject.SetActive(true);
                    }
                    else
                    {
                        commonXToggle.transform.parent.GetChild(i).gameObject.SetActive(false);
                    }
                }
                else
                {
                    commonXToggle.transform.parent.GetChild(i).gameObject.SetActive(true);
                }
            }

            modelObj.SetAsLastSibling();
            modelObj.gameObject.SetActive(true);

            EditSourcePageListUserData psUD =
                LocalStorageManager.GetInstance().GetUserData<EditSourcePageListUserData>("edit_source_file");
            psUD.EditDisplayMode = arg0 ? 0 : 1;
            LocalStorageManager.GetInstance().SaveUserData("edit_source_file", psUD);
        }

        private void OnEidtQuit()
        {
            ResetLastClickItem();
        }

        /// <summary>
        /// Library cell to stored group, rebuilt by OnLibraries and read by the library click and
        /// delete handlers.
        /// </summary>
        private Dictionary<PCResourceDragItem, GroupBlockUserDataItem> groupBlockDatas =
            new Dictionary<PCResourceDragItem, GroupBlockUserDataItem>();

        /// <summary>
        /// Store cell to player shop group, rebuilt by OnStore and read by OnPlayerShopItemClick.
        /// </summary>
        private Dictionary<PCResourceDragItem, PlayerShopBlockGroupsData> playerShopBlockDatas =
            new Dictionary<PCResourceDragItem, PlayerShopBlockGroupsData>();

        /// <summary>
        /// Assigned in the inspector; list index is used as toggle id.
        /// </summary>
        public List<PageToggle> pickXToggles = new List<PageToggle>();
        private Dictionary<int, PageToggle> pickXTogglesDic = new Dictionary<int, PageToggle>();
        /// <summary>
        /// PickType values to show; an empty list means no pick filter.
        /// </summary>
        private List<int> picks = new List<int>();

        /// <summary>
        /// Index of the active pick toggle, -1 for none; a repeated click on the same index is
        /// ignored.
        /// </summary>
        private int currentPick = -1;

        /// <summary>
        /// 官方素材ID列表
        /// </summary>
        private List<int> officalStoreMaterials = new List<int>();

        private void OnPickShow(bool arg0)
        {
            pickParent.SetActive(arg0);
        }

        /// <summary>
        /// Switching to the empty or music-editing operation state drops the selection.
        /// </summary>
        private void OnMusicEditor(CoreEvent obj)
        {
            if (obj is OperationStateEvent evt)
            {
                OperationStateDefine state = evt.State;
                if (state == OperationStateDefine.Empty || state == OperationStateDefine.EditorMusic)
                {
                    ResetLastClickItem();
                }
            }
        }

        /// <summary>
        /// Only entering erase mode clears the selection; leaving it does nothing.
        /// </summary>
        private void OnStartErase(CoreEvent obj)
        {
            bool isErase = (obj as EraseEvent).IsErase;
            if (isErase)
            {
                ResetLastClickItem();
            }
        }

        /// <summary>
        /// Drag handle whose MoveEvent and DragEndEvent are set in OnInited to resize the panel.
        /// </summary>
        public ItemDrag ItemDrag;
        /// <summary>
        /// Bottom bar, moved opposite to the scroll view so the panel's lower edge stays aligned as
        /// it grows or shrinks.
        /// </summary>
        public RectTransform downRectTransform;

        public RectTransform titelRectTransform;

        public ItemDrag TopItemDrag;

        public Button sourceUp;
        public Button sourceDown;

        private float limitMinY;
        private float limitMaxY;

        private float stepLenght;

        /// <summary>
        /// Number of filled grid lines, not a column count of the layout; ScrollMove subtracts the
        /// visible lines from it.
        /// </summary>
        private int column;

        /// <summary>
        /// Visible height of the scroll view in whole steps (1 to 4), refreshed by CheckStepNum
        /// from sizeDelta.
        /// </summary>
        private int currentStepNum = 1;
        /// <summary>
        /// Lines that do not fit in the view, set by GetMaxStep; 0 disables button scrolling.
        /// </summary>
        private int maxStepNum;

        private RectTransform scrollRectTransfrom;

        /// <summary>
        /// Taken from RightClickSourceInfo.Instance on the first right click; until then it is null
        /// and every close call is skipped.
        /// </summary>
        private RightClickSourceInfo sourceInfo;

        public RectTransform parent;

        /// <summary>
        /// A confirmed custom block forces the custom page to rebuild so the new block appears.
        /// </summary>
        private void OnCustomBlockConfirm(CoreEvent obj)
        {
            _currentPage = -1;
            OnPageClick(10000);
        }

        /// <summary>
        /// The clicked toggle is always forced on, so clicking the active one cannot turn it off.
        /// Index 3 clears picks and lights every toggle, so all PickTypes show. Any other index
        /// lights only itself and filters to PickType index + 1; for example index 0 shows PickType
        /// 1. OnModeReflash then re-applies the level-mode filter together with the picks.
        /// </summary>
        private void OnPickClick(int arg2)
        {
            pickXTogglesDic[arg2].isOn = true;

            if (currentPick == arg2)
            {
                return;
            }

            currentPick = arg2;
            if (arg2 == 3)
            {
                picks.Clear();

                foreach (PageToggle pageToggle in pickXToggles)
                {
                    pageToggle.OnlyChangeState(true);
                }

                ReflashView(picks);
            }
            else
            {
                foreach (PageToggle pageToggle in pickXToggles)
                {
                    pageToggle.OnlyChangeState(false);
                }

                pickXTogglesDic[arg2].isOn = true;

                picks.Clear();
                picks.Add(arg2 + 1);
                ReflashView(picks);
            }

            OnModeReflash();
        }

        private void OnSourceDown()
        {
            ScrollMove(-1);
        }

        private void OnSourceUp()
        {
            ScrollMove(1);
        }

        /// <summary>
        /// Converts a number of lines into a normalized position change of step / maxStepNum. For
        /// example, 10 filled lines in a 3-step view give maxStepNum 7, so one button press moves
        /// the position by 1/7. A positive step moves toward the top, because a normalized vertical
        /// position of 1 is the top in a ScrollRect. Nothing moves when all lines fit or vertical
        /// scrolling is off.
        /// </summary>
        private void ScrollMove(float step)
        {
            CheckStepNum();
            GetMaxStep();
            if (maxStepNum > 0 && scrollRect.vertical)
            {
                scrollRect.verticalNormalizedPosition += step / maxStepNum;
            }
        }

        /// <summary>
        /// Shrinks the panel by one step unless it is already at limitMinY. The normalized scroll
        /// position is saved first and restored after the resize, so the list does not jump.
        /// </summary>
        private void OnDown()
        {
            if (scrollRectTransfrom.anchoredPosition.y > limitMinY)
            {
                currentPostion = scrollRectTransfrom.GetComponent<ScrollRect>().verticalNormalizedPosition;
                scrollRectTransfrom.anchoredPosition -= new Vector2(0, stepLenght);
                titelRectTransform.anchoredPosition -= new Vector2(0, stepLenght);
                scrollRectTransfrom.sizeDelta -= new Vector2(0, stepLenght);
                downRectTransform.anchoredPosition += new Vector2(0, stepLenght);
                scrollRectTransfrom.GetComponent<ScrollRect>().verticalNormalizedPosition = currentPostion;
            }
        }

        /// <summary>
        /// Grows the panel by one step unless it is already at limitMaxY, using the same moves as
        /// OnDown in the opposite direction.
        /// </summary>
        private void OnUp()
        {
            if (scrollRectTransfrom.anchoredPosition.y < limitMaxY)
            {
                scrollRectTransfrom.anchoredPosition += new Vector2(0, stepLenght);
                titelRectTransform.anchoredPosition += new Vector2(0, stepLenght);
                scrollRectTransfrom.sizeDelta += new Vector2(0, stepLenght);
                downRectTransform.anchoredPosition -= new Vector2(0, stepLenght);
            }
        }

        /// <summary>
        /// Converts a drag delta in pixels into whole steps: the delta is rounded and divided by
        /// the step truncated to int. For example, 200 px with step 90 gives 2, and 60 px gives 0,
        /// which returns early. The result is clamped so the height stays between 1 and 4 steps: at
        /// 3 steps, +2 becomes +1 and -5 becomes -2.
        /// </summary>
        public void MoveStep(float step)
        {
            int roundStep = Mathf.RoundToInt(step);

            int deltaStep = roundStep / (int) stepLenght;

            if (deltaStep == 0)
            {
                return;
            }

            CheckStepNum();
            if (deltaStep > 0)
            {
                deltaStep = deltaStep > 4 - currentStepNum ? 4 - currentStepNum : deltaStep;
            }
            else
            {
                deltaStep = deltaStep < -(currentStepNum - 1) ? -(currentStepNum - 1) : deltaStep;
            }

            // Near the top limit only shrinking is allowed, near the bottom only growing, and in
            // between either direction. Every shrink also scrolls the list toward the top by the
            // same number of lines.
            if (scrollRectTransfrom.anchoredPosition.y + stepLenght > limitMaxY)
            {
                if (deltaStep < 0)
                {
                    MoveMenu(deltaStep * stepLenght);
                    ScrollMove(-deltaStep);
                }
            }
            else if (scrollRectTransfrom.anchoredPosition.y - stepLenght < limitMinY)
            {
                if (deltaStep > 0)
                {
                    MoveMenu(deltaStep * stepLenght);
                }
            }
            else if (deltaStep != 0)
            {
                MoveMenu(deltaStep * stepLenght);
                if (deltaStep < 0)
                {
                    ScrollMove(-deltaStep);
                }
            }
        }

        /// <summary>
        /// Moves the scroll view and title by step pixels, changes the scroll height by the same
        /// amount and moves the bottom bar the other way; a negative step shrinks the panel. It
        /// checks no limits, so callers clamp first.
        /// </summary>
        public void MoveMenu(float step)
        {
            scrollRectTransfrom.anchoredPosition += new Vector2(0, step);
            titelRectTransform.anchoredPosition += new Vector2(0, step);
            scrollRectTransfrom.sizeDelta += new Vector2(0, step);
            downRectTransform.anchoredPosition -= new Vector2(0, step);
        }

        /// <summary>
        /// Lines hidden below the view: filled lines minus visible steps, never below 0. For
        /// example, 10 lines and 3 steps give 7. The result is also stored in maxStepNum.
        /// </summary>
        private int GetMaxStep()
        {
            return maxStepNum = Mathf.Max(0, column - currentStepNum);
        }

        /// <summary>
        /// Visible steps from the current height; for example, height 270 with step 90 gives 3.
        /// </summary>
        private void CheckStepNum()
        {
            currentStepNum = Mathf.RoundToInt(scrollRectTransfrom.sizeDelta.y / stepLenght);
        }

        /// <summary>
        /// Snaps the panel after a drag. Above limitMaxY it is pulled back to the maximum, below
        /// limitMinY it is pushed up to the minimum, and otherwise it rounds to the nearest whole
        /// step. For example, y 200 with step 90 rounds to 180 and moves by -20.
        /// </summary>
        private void CheckMenu()
        {
            float y = 0;
            if (scrollRectTransfrom.anchoredPosition.y > limitMaxY)
            {
                y = limitMaxY - scrollRectTransfrom.anchoredPosition.y;
            }
            else if (scrollRectTransfrom.anchoredPosition.y < limitMinY)
            {
                y = limitMinY - scrollRectTransfrom.anchoredPosition.y;
            }
            else
            {
                y = Mathf.RoundToInt(scrollRectTransfrom.anchoredPosition.y / stepLenght) * stepLenght -
                    scrollRectTransfrom.anchoredPosition.y;
            }

            MoveMenu(y);
        }

        /// <summary>
        /// Blanks and hides every pooled cell but keeps them for reuse by AddItem and
        /// CreateListItem.
        /// </summary>
        private void ClearAll()
        {
            foreach (PCResourceDragItem item in pCResourceDragItems)
            {
                item.SetData(null);
                item.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Reloads the page list config, rebuilds the tabs and opens page 0, so the config must
        /// contain a page with id 0 or the tab lookup in OnPageClick throws. Hides the pick bar,
        /// then shrinks the panel by up to two steps (each OnDown stops at limitMinY).
        /// </summary>
        private void OnLogin()
        {
            _sourcePageListData = _gameManager
                .GetManager<DataConfigManager>()
                .GetConfigData<EditSourcePageListData>("edit_source_page_list");

            CreateToggles();
            ResetLastClickItem();
            _currentPage = -1;
            currentPick = -1;
            OnPageClick(0);
            pickShowToggle.isOn = false;
            OnDown();
            OnDown();
            if (sourceInfo)
            {
                sourceInfo.OnClose();
            }
        }

        #region CustomBlock

        private LevelCustomBlock customBlockData;

        private void GetCustomBlockData()
        {
            customBlockData = LevelManager.GetInstance().GetLocalLevelHandler().GetCustomBlockData();
        }

        public Sprite audioBlockSprite;

        public Sprite photoBlockSprite;

        public Sprite albumBlockSprite;

        private List<PageToggle> sourceXToggles = new List<PageToggle>();

        /// <summary>
        /// Currently selected cell; ResetLastClickItem and the click handlers keep it to at most
        /// one.
        /// </summary>
        private PCResourceDragItem lastClickItme;
        /// <summary>
        /// Cell last right-clicked; the delete handlers act on it regardless of the item data they
        /// receive.
        /// </summary>
        private PCResourceDragItem rightClickItem;

        private GroupBlockUserData groupBlockUserData;
        private GameObject pickParent;

        private PageConfigData pageConfigData;

        /// <summary>
        /// Destroys the old tabs (Unity defers Destroy to the end of the frame, so removing
        /// listeners afterwards still works) and recreates them. Config pages come first in
        /// GetPageNumList order, then the fixed pages, then official materials if the shop has any.
        /// Only config pages go into sourceXToggles. Finally the stored display mode is applied;
        /// setting modelToggle.isOn runs OnModelChange only when the value actually changes.
        /// </summary>
        private void CreateToggles()
        {
            foreach (PageToggle toggle in _pageToggles.Values)
            {
                GameObject.Destroy(toggle.gameObject);
                toggle.onValueChanged.RemoveAllListeners();
            }

            _pageToggles.Clear();
            foreach (int toggleValue in _sourcePageListData.GetPageNumList())
            {
                EditSourcePageData data = _sourcePageListData.GetPageData(toggleValue);
                CreateToggle(data.PageName, toggleValue, true);
            }

            CreateToggle("所有", 10003);
            CreateToggle("收藏", 10001);
            CreateToggle("自定义", 10000);
            CreateToggle("库", 10002);
            CreateToggle("商店", 10004);

            CreateOfficalStoreMaterials(_gameManager.GetModule<ShopModule>().GetOfficialMats());
            
            EditSourcePageListUserData psUD =
                LocalStorageManager.GetInstance().GetUserData<EditSourcePageListUserData>("edit_source_file");
            bool isOn = psUD.EditDisplayMode == 0;
            modelToggle.isOn = isOn;
        }

        /// <summary>
        /// 每次打开素材界面和编辑状态下都调用
        /// </summary>
        private void UpdateOfficalStoreMaterials()
        {
            officalStoreMaterials = _gameManager.GetModule<ShopModule>().GetOfficialMats();
            _pageToggles.TryGetValue(officalStoreMaterialsId, out PageToggle toggle);
            if (toggle != null)
            {
                if (officalStoreMaterials == null || officalStoreMaterials.Count == 0)
                {
                    GameObject.Destroy(toggle.gameObject);
                    toggle.onValueChanged.RemoveAllListeners();
                    _pageToggles.Remove(officalStoreMaterialsId);
                }
            }
            else
            {
                if (officalStoreMaterials != null && officalStoreMaterials.Count > 0)
                {
                    CreateOfficalStoreMaterials(officalStoreMaterials);
                }
            }

            OnModelChange(modelToggle.isOn);
        }

        /// <summary>
        /// Creates the tab and adopts the list only when the list has entries; a null or empty list
        /// leaves both unchanged.
        /// </summary>
        private void CreateOfficalStoreMaterials(List<int> list)
        {
            if (list != null && list.Count > 0)
            {
                CreateToggle("官方素材", officalStoreMaterialsId);
                officalStoreMaterials = list;
            }
        }

        /// <summary>
        /// The first cell is the special library button that saves the current selection as a
        /// group. Each stored group then gets a cell with SrcId 1, 2, 3… in list order, PageId
        /// 10002 and all three level modes. The cell is mapped back to its stored group for clicks
        /// and deletes.
        /// </summary>
        private void OnLibraries()
        {
            ClearAll();
            PCResourceDragItem item = AddItem(null);
            item.SetSprite(librarySprite);
            item.onSpecialClick = OnLibrariesClick;

            groupBlockDatas.Clear();
            groupBlockUserData =
                LocalStorageManager.GetInstance().GetUserData<GroupBlockUserData>("group_block_data");

            int id = 1;
            foreach (GroupBlockUserDataItem userItem in groupBlockUserData.GroupItemList)
            {
                EditSourcePageItemData itemData = new EditSourcePageItemData()
                {
                    SrcId = id++,
                    PageId = 10002,
                    PageName = "库",
                    PickType = 0,
                    Thumb = userItem.Thumb,
                    Info = "库块",
                    levelMode = Script.Manager.Level.LevelModeSupport.Parkour |
                                Script.Manager.Level.LevelModeSupport.Free |
                                Script.Manager.Level.LevelModeSupport.Shooter
                };
                PCResourceDragItem dragItem = AddItem(itemData, OnLicbrariesItemClick);
                groupBlockDatas.Add(dragItem, userItem);
            }
        }

        /// <summary>
        /// The cell becomes the selection before the lookup, so a cell without a stored group is
        /// still marked selected. Otherwise the group's block list is sent with DrawMode Multiple
        /// and the cell's current selected state.
        /// </summary>
        private void OnLicbrariesItemClick(PCResourceDragItem data)
        {
            ResetLastClickItem();

            lastClickItme = data;
            if (!groupBlockDatas.ContainsKey(data))
            {
                return;
            }

            GroupBlockUserDataItem userItem = groupBlockDatas[data];
            _uiEventCenter.DispatchEvent(new PCResourceDragItemEvent(data.ItemData._srcId, data.IsSelected(),
                userItem.BlockList, null){DrawMode = BlockDrawMode.Multiple});
        }

        /// <summary>
        /// Acts on rightClickItem, not on itemData: the cell is reset and its group is removed from
        /// group_block_data through Delete.
        /// </summary>
        private void OnDeleteLibraries(EditSourcePageItemData itemData)
        {
            if (rightClickItem)
            {
                rightClickItem.Reset();
            }

            if (!groupBlockDatas.ContainsKey(rightClickItem))
            {
                return;
            }

            GroupBlockUserDataItem userItem = groupBlockDatas[rightClickItem];
            groupBlockUserData.Delete(userItem);
        }

        /// <summary>
        /// Saves the groupable selected objects as a library group. The selection is first checked
        /// against the count, size and stored-group limits. Everything else is hidden, and the
        /// camera is centred on the selection's bounding box to render a 300x300 JPG thumbnail.
        /// Visibility is restored, and each object's source id and data string are stored with the
        /// thumbnail in group_block_data. The camera level and position are put back, and the
        /// library page is rebuilt.
        /// </summary>
        private void OnLibrariesClick()
        {
            if (sourceInfo)
            {
                sourceInfo.OnClose();
            }
            if (EditAction.GetSelectObjects().Count < 1)
            {
                PromptText.ShowWithKey("group_block_not_enough", PromptTextPosition.Down, 1.5f,
                    new[] {"COUNT", GROUP_BLOCK_COUNT_MIN.ToString()});
                return;
            }

            Vector3 startLocation = EditAction.GetSelectObjects()[0].GetLocationOrigin();
            Vector2 endLocation = new Vector2();

            int count = 0;
            foreach (var obj in EditAction.GetSelectObjects())
            {
                if (obj.CanGroup())
                {
                    count++;
                    // An object that lowers the start is also checked for extending the end.
                    if (obj.GetLocationOrigin().x < startLocation.x)
                    {
                        startLocation.x = obj.GetLocationOrigin().x;
                    }

                    if (obj.GetLocationOrigin().x + obj.GetSize().x > endLocation.x)
                    {
                        endLocation.x = obj.GetLocationOrigin().x + obj.GetSize().x;
                    }

                    if (obj.GetLocationOrigin().y < startLocation.y)
                    {
                        startLocation.y = obj.GetLocationOrigin().y;
                    }

                    if (obj.GetLocationOrigin().y + obj.GetSize().y > endLocation.y)
                    {
                        endLocation.y = obj.GetLocationOrigin().y + obj.GetSize().y;
                    }
                }
            }

            if (count < GROUP_BLOCK_COUNT_MIN)
            {
                PromptText.ShowWithKey("group_block_not_enough", PromptTextPosition.Down, 1.5f,
                    new[] {"COUNT", GROUP_BLOCK_COUNT_MIN.ToString()});
                return;
            }

            // Bounding box sides are rounded up; for example, 6.2 by 3 becomes 7 by 3, which
            // passes the 20 limit.
            int groupWidth = Mathf.CeilToInt(endLocation.x - startLocation.x);
            int groupHeight = Mathf.CeilToInt(endLocation.y - startLocation.y);
            if (groupWidth > GROUP_BLOCK_SIZE_MAX || groupHeight > GROUP_BLOCK_SIZE_MAX)
            {
                PromptText.ShowWithKey("group_block_range_overflow", PromptTextPosition.Up, 1.5f);
                return;
            }

            GroupBlockUserData groupBlockUserData =
                LocalStorageManager.GetInstance().GetUserData<GroupBlockUserData>("group_block_data");
            if (groupBlockUserData.GroupItemList.Count > GROUP_BLOCK_COUNT_MAX)
            {
                PromptText.ShowWithKey("group_block_count_overflow", PromptTextPosition.Up, 1.5f);
                return;
            }

            // Hides every object that will not be captured and only removes the selection frame
            // from captured ones; the loop at 853 undoes exactly this, so the two must stay
            // matched.
            foreach (EditObject obj in ObjectManager.GetInstance().GetEditObjects())
            {
                if (!EditAction.GetSelectObjects().Contains(obj) || !obj.CanGroup())
                {
                    obj.Visible = false;
                }
                else
                {
                    obj.SetSelectedFrameVisible(false);
                }
            }

            ObjectManager.GetInstance().GetEditStartPoint().Visible = false;
            _gameApplication.AppStage.SuspendGizmosVisible();
            SettingUserData settingUserData = LocalStorageManager.GetInstance()
                .GetUserData<SettingUserData>("setting_user_data");
            if (settingUserData.isSignToggleOn)
            {
                _gameManager.GetModule<StageModule>().HandleVisible(false, false);
            }

            _gameApplication.AppStage.GetContainer<ForeBackgroundContainer>()
                .SetVisible(false);

            Vector3 prePosition = _gameApplication.AppCamera.GetPosition();
            int preLevel = _gameApplication.AppCamera.GetViewLevel();
            _gameApplication.AppCamera.MoveTo(new Vector2((startLocation.x + endLocation.x) / 2,
                (startLocation.y + endLocation.y) / 2));

            // The view size is half of the larger side; with 7 by 3 it is 3.5.
            if (groupWidth > groupHeight)
            {
                _gameApplication.AppCamera.SetViewSize(groupWidth / 2.0f);
            }
            else
            {
                _gameApplication.AppCamera.SetViewSize(groupHeight / 2.0f);
            }

            Rect rect = new Rect(0, 0, 300, 300);
            RenderTexture rt = new RenderTexture((int) rect.width, (int) rect.height, 0);
            _gameApplication.AppCamera.RenderTexture(rt, false);
            // ReadPixels copies from the active RenderTexture, so rt is made active for the read
            // and reset to null afterwards.
            RenderTexture.active = rt;
            Texture2D screenShot = new Texture2D((int) rect.width, (int) rect.height, TextureFormat.RGB24, false);
            screenShot.ReadPixels(rect, 0, 0);
            screenShot.Apply();
            RenderTexture.active = null;
            GameObject.Destroy(rt);
            // Thumbnail quality is 30; the path returned by SaveUserImage becomes the group's
            // Thumb.
            byte[] bytes = screenShot.EncodeToJPG(30);
            string thumb_path =
                LocalStorageManager.GetInstance().SaveUserImage(bytes, null);

            _gameApplication.AppStage.ResumeGizmosVisible();
            _gameApplication.AppStage.GetContainer<ForeBackgroundContainer>()
                .SetVisible(true);
            ObjectManager.GetInstance().GetEditStartPoint().Visible = true;
            if (settingUserData.isSignToggleOn)
            {
                _gameManager.GetModule<StageModule>().HandleVisible(true, false);
            }

            GroupBlockUserDataItem groupBlockUserDataItem = new GroupBlockUserDataItem
            {
                Thumb = thumb_path
            };
            foreach (var obj in ObjectManager.GetInstance().GetEditObjects())
            {
                if (!EditAction.GetSelectObjects().Contains(obj) || !obj.CanGroup())
                {
                    obj.Visible = true;
                }
                else
                {
                    obj.SetSelectedFrameVisible(true);
                    // Each block is stored as a tuple of source id and data string, and that
                    // BlockList is what OnLicbrariesItemClick later sends to the editor.
                    groupBlockUserDataItem.BlockList.Add(new UTuple<int, string>(obj.GetSrcId(), obj.GetDataString()));
                }
            }

            groupBlockUserData.GroupItemList.Add(groupBlockUserDataItem);
            LocalStorageManager.GetInstance().SaveUserData("group_block_data", groupBlockUserData);

            // The camera is put back through SetLevel with the saved view level, not by undoing
            // SetViewSize.
            _gameApplication.AppCamera.SetLevel(preLevel);
            _gameApplication.AppCamera.MoveTo((Vector2) prePosition);

            _currentPage = -1;

            OnPageClick(10002);
        }

        /// <summary>
        /// The first cell opens the player shop panel. Each stored shop item then gets one cell per
        /// group, with SrcId = Id * 100 + group index; for example, item 12 group 2 gives 1202.
        /// These ids stay distinct while each item has at most 100 groups.
        /// </summary>
        private void OnStore()
        {
            ClearAll();
            PCResourceDragItem item = AddItem(null);
            item.SetSprite(storeSprite);
            item.gameObject.SetActive(true);
            item.onSpecialClick = OnPlayerStoreClick;

            playerShopBlockDatas.Clear();
            IEnumerable<PlayerShopUserDataItem> playerShopUserDataItems = LocalStorageManager.GetInstance()
                .GetUserData<PlayerShopUserData>("player_shop_data").GetList();
            foreach (PlayerShopUserDataItem userItem in playerShopUserDataItems)
            {
                for (int i = 0; i < userItem.Groups.Count; i++)
                {
                    EditSourcePageItemData itemData = new EditSourcePageItemData()
                    {
                        SrcId = (int) (userItem.Id * 100 + i),
                        PageId = 10004,
                        PageName = "玩家商店",
                        PickType = 0,
                        Thumb = userItem.Groups[i].Thumb,
                        Info = "玩家商店",
                        playerShopLock = userItem.playerShopLock,
                        levelMode = Script.Manager.Level.LevelModeSupport.Parkour |
                                    Script.Manager.Level.LevelModeSupport.Free |
                                    Script.Manager.Level.LevelModeSupport.Shooter
                    };
                    PCResourceDragItem dragItem = AddItem(itemData, OnPlayerShopItemClick);
                    playerShopBlockDatas.Add(dragItem, userItem.Groups[i]);
                }
            }
        }

        /// <summary>
        /// Locked shop items are sent with DrawMode Group, others with Multiple, together with the
        /// group's block list.
        /// </summary>
        private void OnPlayerShopItemClick(PCResourceDragItem data)
        {
            ResetLastClickItem();

            lastClickItme = data;
            if (!playerShopBlockDatas.ContainsKey(data))
            {
                return;
            }

            PlayerShopBlockGroupsData groups = playerShopBlockDatas[data];
            _uiEventCenter.DispatchEvent(new PCResourceDragItemEvent(data.ItemData._srcId, data.IsSelected(), groups.BlockList, null)
            {
                DrawMode = data.ItemData.playerShopLock ? BlockDrawMode.Group : BlockDrawMode.Multiple
            });
        }

        private void OnNewPlayerShopItemBuy(CoreEvent obj)
        {
            _currentPage = -1;
            OnPageClick(10004);
        }

        /// <summary>
        /// Refreshes the official tab first; the page is opened only when materials exist, because
        /// that tab is removed otherwise.
        /// </summary>
        private void OnPlayerShopBuyOfficial(CoreEvent e)
        {
            UpdateOfficalStoreMaterials();
            if (officalStoreMaterials != null && officalStoreMaterials.Count > 0)
            {
                _currentPage = -1;
                OnPageClick(officalStoreMaterialsId);
            }
        }

        private void OnPlayerStoreClick()
        {
            if (sourceInfo != null)
            {
                sourceInfo.OnClose();
            }

            _panelController.ShowPanel<PlayerShopPanel>();
        }

        /// <summary>
        /// Shows every config page except the first id in GetPageNumList, merged in list order,
        /// with the pick filter applied. It re-enables the pick bar that OnPageClick just closed.
        /// Every config tab is marked on except index 0, which needs at least one config page.
        /// </summary>
        private void OnAll()
        {
            pickShowToggle.interactable = true;
            SetAllSourceToggles(true);

            List<int> idList = new List<int>(_sourcePageListData.GetPageNumList().ToArray());
            idList.RemoveAt(0);

            UpdataView(idList);
            ReflashView(picks);
        }

        private void OnCollect()
        {
            ClearAll();
        }

        /// <summary>
        /// The first cell is the album button, which only shows a prompt. Custom images come first:
        /// SrcId is relativeId, parameters holds the image id used by ItemClick and the delete
        /// handlers, and levelMode is looked up through originId. Voice blocks follow, taken from
        /// the local level's custom block data with thumbs from the custom page config. When the
        /// level has no custom block data, only images are listed.
        /// </summary>
        private void OnCustom()
        {
            ClearAll();

            PCResourceDragItem item = AddItem(null);
            item.SetSprite(albumBlockSprite);
            item.onSpecialClick = OnAlbumBlockClick;
            item.gameObject.SetActive(true);

            GetCustomBlockData();
            userCustomImageData = UIEventDispatcher.GetInstance().GetPanel<CustomModulePanel>()
                .GetUserCustomInamgeData();
            CustomModelListConfigData customModelListData =
                DataConfigManager.GetInstance().GetCustomModelListConfigData();
            foreach (UserCustomImageDataItem item_ in userCustomImageData.GetResourceDatas())
            {
                EditSourcePageItemData itemData = new EditSourcePageItemData()
                {
                    PageId = 10000,
                    PageName = "自定义",
                    PickType = 0,
                    SrcId = item_.relativeId,
                    Thumb = item_.IconPath,
                    Info = "自定义相册块",
                    type = CustomType.Image,
                    parameters = item_.id,
                    levelMode = customModelListData.GetDataById(item_.originId).levelMode
                };
                AddItem(itemData);
            }

            if (customBlockData == null) return;
            CustomEditSourceListData customCfg =
                DataConfigManager.GetInstance()
                    .GetConfigData<CustomEditSourceListData>("edit_source_custom_page_list");
            foreach (var entry in customBlockData.VoiceBlock)
            {
                EditSourcePageItemData itemData = new EditSourcePageItemData()
                {
                    PageId = 10000,
                    PageName = "自定义",
                    PickType = 0,
                    SrcId = entry.Value.SrcId,
                    Thumb = customCfg.GetCustomDataBySrcId(entry.Value.SrcId).Thumb,
                    Info = "自定义音效块",
                    type = CustomType.Voice,
                    levelMode = Script.Manager.Level.LevelModeSupport.Parkour |
                                Script.Manager.Level.LevelModeSupport.Free |
                                Script.Manager.Level.LevelModeSupport.Shooter
                };
                AddItem(itemData);
            }
        }

        /// <summary>
        /// Clones the tab template under the same parent and routes its click to OnPageClick with
        /// this id. The label shown is the page config Name for the id, and an error is logged when
        /// the id is missing. A duplicate id throws from Dictionary.Add.
        /// </summary>
        private void CreateToggle(string toggleName, int id, bool isSource = false)
        {
            PageToggle newItem = Instantiate(commonXToggle, commonXToggle.transform.parent, false);
            newItem.gameObject.SetActive(true);
            newItem.onClick = OnPageClick;
            newItem.onEnter.AddListener(OnPageEnter);
            newItem.onExit.AddListener(OnPageExit);
            newItem.id = id;

            if (pageConfigData.GetPageData(id) == null)
            {
                Debug.LogError("素材页签ID " + id + " 没配！！！");
            }
            else
            {
                newItem.GetComponentInChildren<UText>().SetTerm(pageConfigData.GetPageData(id).Name);
            }

            _pageToggles.Add(id, newItem);
            if (isSource)
            {
                sourceXToggles.Add(newItem);
            }
        }

        /// <summary>
        /// Wraps the configured page name for this id in an EditSourceData.
        /// </summary>
        private EditSourceData GetPageKey(int pageId)
        {
            return new EditSourceData()
            {
                Details = pageConfigData.GetPageData(pageId).Name
            };
        }

        private void OnPageExit(PointerEventData arg0, int arg1)
        {
        }

        private void OnPageEnter(PointerEventData arg0, int arg1)
        {
        }

        /// <summary>
        /// Turning the toggle off hides the pick bar through OnPickShow; making it non-interactable
        /// stops the user reopening it on pages with no pick filter.
        /// </summary>
        private void ClosePickToggle()
        {
            pickShowToggle.isOn = false;
            pickShowToggle.interactable = false;
        }

        /// <summary>
        /// Central page switch. Clicking the active page only forces its tab back on. Otherwise it
        /// clears the selection, highlights the new tab without firing its events and scrolls to
        /// the top. The fixed ids go to their own builders with the pick bar disabled, and any
        /// other id is treated as a config page whose data fills the grid with picks applied.
        /// OnModeReflash runs last, so every page ends with the level-mode filter and a fresh line
        /// count.
        /// </summary>
        private void OnPageClick(int arg2)
        {
            if (sourceInfo)
            {
                sourceInfo.OnClose();
            }

            if (Tips.Tips.Instance != null)
            {
                Tips.Tips.Instance.Close();
            }

            if (_currentPage == arg2)
            {
                _pageToggles[_currentPage].isOn = true;
            }
            else
            {
                ResetLastClickItem();
                _currentPage = arg2;
                AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.SWITCH);
                CloseAllToggles();
                _pageToggles[arg2].OnlyChangeState(true);
                scrollRect.verticalNormalizedPosition = 1;
                scrollbar.value = 1;
                switch (arg2)
                {
                    case 10000:
                        OnCustom();
                        ClosePickToggle();
                        break;

                    case 10002:
                        OnLibraries();
                        ClosePickToggle();
                        break;

                    case 10004:
                        ClosePickToggle();
                        OnStore();
                        break;

                    case 10003:
                        ClosePickToggle();
                        OnAll();
                        break;

                    case 10001:
                        ClosePickToggle();
                        OnFavorites();
                        break;

                    case officalStoreMaterialsId:
                        ClosePickToggle();
                        OnOfficalStoreMaterials();
                        break;

                    default:
                        pickShowToggle.interactable = true;
                        CreatListBySourcePageId(_currentPage);
                        ReflashView(picks);
                        break;
                }

                OnModeReflash();
            }
        }

        /// <summary>
        /// Lists stored favorites as saved, then custom image favorites built the same way as in
        /// OnCustom, so image cells also carry their image id in parameters.
        /// </summary>
        private void OnFavorites()
        {
            ClearAll();

            List<EditSourcePageItemData> datas = LocalStorageManager.GetInstance()
                .GetUserData<FavoritesUserData>("favorites_data").datas;
            foreach (EditSourcePageItemData data in datas)
            {
                AddItem(data);
            }

            userCustomImageData = UIEventDispatcher.GetInstance().GetPanel<CustomModulePanel>()
                .GetUserCustomInamgeData();
            CustomModelListConfigData customModelListData =
                DataConfigManager.GetInstance().GetCustomModelListConfigData();
            foreach (UserCustomImageDataItem item_ in userCustomImageData.GetFavoriteDatas())
            {
                EditSourcePageItemData itemData = new EditSourcePageItemData()
                {
                    PageId = 10000,
                    PageName = "自定义",
                    PickType = 0,
                    SrcId = item_.relativeId,
                    Thumb = item_.IconPath,
                    Info = "自定义相册块",
                    type = CustomType.Image,
                    parameters = item_.id,
                    levelMode = customModelListData.GetDataById(item_.originId).levelMode
                };
                AddItem(itemData);
            }
        }

        private void CloseAllToggles()
        {
            foreach (PageToggle item in _pageToggles.Values)
            {
                item.OnlyChangeState(false);
            }
        }

        /// <summary>
        /// Sets every config tab to isOn, then flips the one at exceptIndex to the opposite; the
        /// list must not be empty.
        /// </summary>
        private void SetAllSourceToggles(bool isOn, int exceptIndex = 0)
        {
            foreach (PageToggle pageToggle in sourceXToggles)
            {
                pageToggle.OnlyChangeState(isOn);
            }

            sourceXToggles[exceptIndex].OnlyChangeState(!isOn);
        }


        /// <summary>
        /// Handles only the on event of a toggle: it reads the page from whichever tab is on and
        /// rebuilds the grid from that single page when it differs from the current one.
        /// </summary>
        private void OnValueChange(bool bOn)
        {
            if (!bOn)
            {
                return;
            }

            scrollRect.verticalNormalizedPosition = 1;
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.SWITCH);
            int page = GetPageByToggle();
            if (_currentPage == page)
            {
                return;
            }

            _currentPage = page;
            var idList = new List<int>();
            idList.Add(_currentPage);
            UpdataView(idList);
            scrollbar.value = 1;
        }

        /// <summary>
        /// Applies both filters. The level mode's name is parsed as a LevelModeSupport member, and
        /// a cell shows only if its levelMode contains every bit of that mode: mode Free shows a
        /// Parkour|Free|Shooter cell but hides a Parkour-only one. With picks set, its PickType
        /// must also be listed. Cells with no data or SrcId 0 are left as they are. The line count
        /// is the visible count divided by maxRow, rounded up: 13 cells with maxRow 6 give 3.
        /// </summary>
        private void Reflash()
        {
            Type type = typeof(LevelModeSupport);
            LevelModeSupport modeSupport = (LevelModeSupport)Enum.Parse(type, LevelManager.GetInstance().GetLevelMode().ToString());
            int count = 0;
            if (picks == null || picks.Count == 0)
            {
                foreach (PCResourceDragItem item in pCResourceDragItems)
                {
                    if (item.ItemData != null && item.ItemData.SrcId != 0)
                    {
                        if ((modeSupport & item.ItemData.levelMode) != modeSupport)
                        {
                            item.gameObject.SetActive(false);
                        }
                        else
                        {
                            item.gameObject.SetActive(true);
                            count++;
                        }
                    }
                }
            }
            else
            {
                foreach (PCResourceDragItem item in pCResourceDragItems)
                {
                    if (item.ItemData != null && item.ItemData.SrcId != 0)
                    {
                        if (!picks.Contains(item.ItemData.PickType) || (modeSupport & item.ItemData.levelMode) != modeSupport)
                        {
                            item.gameObject.SetActive(false);
                        }
                        else
                        {
                            item.gameObject.SetActive(true);
                            count++;
                        }
                    }
                }
            }

            column = count / maxRow + (count % maxRow == 0 ? 0 : 1);
        }
        
        /// <summary>
        /// Same pass as Reflash but filters by pick only, ignoring the level mode; callers then run
        /// OnModeReflash to apply both.
        /// </summary>
        public void ReflashView(List<int> pick = null)
        {
            int count = 0;
            if (pick == null || pick.Count == 0)
            {
                foreach (PCResourceDragItem item in pCResourceDragItems)
                {
                    if (item.ItemData != null && item.ItemData.SrcId != 0)
                    {
                        item.gameObject.SetActive(true);
                        count++;
                    }
                }
            }
            else
            {
                foreach (PCResourceDragItem item in pCResourceDragItems)
                {
                    if (item.ItemData != null && item.ItemData.SrcId != 0)
                    {
                        if (!pick.Contains(item.ItemData.PickType))
                        {
                            item.gameObject.SetActive(false);
                        }
                        else
                        {
                            item.gameObject.SetActive(true);
                            count++;
                        }
                    }
                }
            }

            column = count / maxRow + (count % maxRow == 0 ? 0 : 1);
        }

        /// <summary>
        /// Concatenates the Data of each listed config page, in order, into the shared datas list
        /// and lays it out.
        /// </summary>
        private void UpdataView(List<int> pageIds)
        {
            if (datas == null)
            {
                datas = new List<EditSourcePageItemData>();
            }
            else
            {
                datas.Clear();
            }

            foreach (int id in pageIds)
            {
                foreach (EditSourcePageItemData data in _sourcePageListData.GetPageData(id).Data)
                {
                    datas.Add(data);
                }
            }

            CreateListItem(datas);
        }

        /// <summary>
        /// Each entry in the official list is a page id in the source page config, and their items
        /// are merged into one grid.
        /// </summary>
        private void OnOfficalStoreMaterials()
        {
            if (officalStoreMaterials.Count == 0)
            {
                return;
            }

            UpdataView(officalStoreMaterials);
            ReflashView(picks);
        }

        private void CreatListBySourcePageId(int id)
        {
            if (datas == null)
            {
                datas = new List<EditSourcePageItemData>();
            }
            else
            {
                datas.Clear();
            }

            foreach (EditSourcePageItemData data in _sourcePageListData.GetPageData(id).Data)
            {
                datas.Add(data);
            }

            CreateListItem(datas);
        }

        /// <summary>
        /// Writes datas into the pool by index i * maxRow + j and creates cells only when the pool
        /// is too short. The rest of the last line, and every pooled cell beyond it, are blanked.
        /// For example, 14 items with maxRow 6 give 3 lines: 0–13 are filled and 14 onward blanked.
        /// Click handlers are reset to ItemClick so library or store handlers do not carry over.
        /// Reused cells are not activated here; ReflashView or Reflash shows them.
        /// </summary>
        private void CreateListItem(List<EditSourcePageItemData> datas)
        {
            column = datas.Count / maxRow + (datas.Count % maxRow == 0 ? 0 : 1);

            for (int i = 0; i < column; i++)
            {
                for (int j = 0; j < maxRow; j++)
                {
                    if (i * maxRow + j + 1 > datas.Count)
                    {
                        if (pCResourceDragItems.Count < i * maxRow + j + 1)
                        {
                            CreateItem(null);
                        }
                        else
                        {
                            pCResourceDragItems[i * maxRow + j].SetData(null);
                            pCResourceDragItems[i * maxRow + j].ClickEvent = ItemClick;
                        }
                    }
                    else
                    {
                        if (pCResourceDragItems.Count < i * maxRow + j + 1)
                        {
                            CreateItem(datas[i * maxRow + j]);
                        }
                        else
                        {
                            pCResourceDragItems[i * maxRow + j].SetData(datas[i * maxRow + j]);
                            pCResourceDragItems[i * maxRow + j].ClickEvent = ItemClick;
                        }
                    }
                }
            }

            for (int i = column * maxRow; i < pCResourceDragItems.Count; i++)
            {
                pCResourceDragItems[i].SetData(null);
                pCResourceDragItems[i].ClickEvent = ItemClick;
            }
        }

        /// <summary>
        /// Clones the cell template into the grid, activates it and wires click, right-click,
        /// cancel and long-press handlers; the click defaults to ItemClick. The clone is appended
        /// to the pool.
        /// </summary>
        private PCResourceDragItem CreateItem(EditSourcePageItemData data, Action<PCResourceDragItem> clickEvent = null)
        {
            GameObject item = Instantiate(pCResourceDragItem.gameObject,
                pCResourceDragItem.transform.parent);
            PCResourceDragItem dragItem = item.GetComponent<PCResourceDragItem>();
            dragItem.gameObject.SetActive(true);
            if (clickEvent == null)
            {
                dragItem.ClickEvent = ItemClick;
            }
            else
            {
                dragItem.ClickEvent = clickEvent;
            }

            dragItem.OnRightClick = OnRightClick;
            dragItem.CancleEvent = CancleClick;
            dragItem.LongPressCancelEvent = OnLongPressCancel;
            dragItem.LongPressEvent = OnLongPress;
            dragItem.SetData(data);
            pCResourceDragItems.Add(dragItem);
            return dragItem;
        }

        private void OnLongPress(PCResourceDragItem obj)
        {
            EditSourcePageItemData data = obj.ItemData;
        }

        private void OnLongPressCancel(PCResourceDragItem obj)
        {
            EditSourcePageItemData data = obj.ItemData;
        }

        /// <summary>
        /// Resets the right-clicked cell, then deletes by type, only for custom page entries. An
        /// image is removed from both the resources and the favorites of userCustomImageData, while
        /// a voice or other block is removed from the level's custom block data, which is saved.
        /// </summary>
        private void DeleteCustomBlock(EditSourcePageItemData itemData)
        {
            if (rightClickItem)
            {
                rightClickItem.Reset();
            }

            if (itemData.PageId == 10000)
            {
                CustomType type = itemData.type;
                switch (type)
                {
                    case CustomType.Image:
                        int id = int.Parse(itemData.parameters.ToString());
                        userCustomImageData.DeleteResource(id);
                        userCustomImageData.DeleteFavorite(id);
                        break;

                    case CustomType.Voice:
                        customBlockData.RemoveItemBySrcId(itemData.SrcId);
                        LevelManager.GetInstance().GetLocalLevelHandler().SaveCustomBlockData(customBlockData);
                        break;

                    case CustomType.Other:
                        customBlockData.RemoveItemBySrcId(itemData.SrcId);
                        LevelManager.GetInstance().GetLocalLevelHandler().SaveCustomBlockData(customBlockData);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The existing-favorite check looks up favorites_data by SrcId, and the success prompt is
        /// shown before saving. Custom images are recorded through userCustomImageData by image id;
        /// all other entries are stored in favorites_data.
        /// </summary>
        private void AddFavorites(EditSourcePageItemData itemData)
        {
            FavoritesUserData userData =
                LocalStorageManager.GetInstance().GetUserData<FavoritesUserData>("favorites_data");
            if (userData.GetData(itemData.SrcId) != null)
            {
                PromptText.ShowWithKey("source_page_fav_existed", PromptTextPosition.Down, 1.5f);
                return;
            }

            PromptText.ShowWithKey("source_page_fav_success", PromptTextPosition.Down, 1.5f);
            if (itemData.type == CustomType.Image)
            {
                int id = int.Parse(itemData.parameters.ToString());
                userCustomImageData.AddFavorite(id);
                userCustomImageData.Save();
            }
            else
            {
                userData.datas.Add(itemData);
                LocalStorageManager.GetInstance().SaveUserData("favorites_data", userData);
            }
        }

        /// <summary>
        /// Opens the player shop panel with Show(1).
        /// </summary>
        private void OnSell(EditSourcePageItemData itemData)
        {
            _panelController.ShowPanel<PlayerShopPanel>().Show(1);
        }

        /// <summary>
        /// Removes the entry from player_shop_data by the cell's SrcId, saves it, and rebuilds the
        /// store page.
        /// </summary>
        private void OnStoreDelete(EditSourcePageItemData obj)
        {
            PlayerShopUserData userData =
                LocalStorageManager.GetInstance().GetUserData<PlayerShopUserData>("player_shop_data");
            userData.Delete(obj.SrcId);
            LocalStorageManager.GetInstance().SaveUserData("player_shop_data", userData);
            _currentPage = -1;
            OnPageClick(10004);
        }

        /// <summary>
        /// Resets the right-clicked cell. Custom images are unfavorited through freshly fetched
        /// custom image data, and other entries are removed from favorites_data if a matching SrcId
        /// exists.
        /// </summary>
        private void DeleteFavorites(EditSourcePageItemData itemData)
        {
            if (rightClickItem)
            {
                rightClickItem.Reset();
            }

            if (itemData.type == CustomType.Image)
            {
                userCustomImageData = UIEventDispatcher.GetInstance().GetPanel<CustomModulePanel>()
                    .GetUserCustomInamgeData();
                int id = int.Parse(itemData.parameters.ToString());
                userCustomImageData.DeleteFavorite(id);
                userCustomImageData.Save();
            }
            else
            {
                FavoritesUserData userData =
                    LocalStorageManager.GetInstance().GetUserData<FavoritesUserData>("favorites_data");
                if (userData.GetData(itemData.SrcId) != null)
                {
                    userData.datas.Remove(userData.GetData(itemData.SrcId));
                    LocalStorageManager.GetInstance().SaveUserData("favorites_data", userData);
                }
            }
        }

        private void OnAlbumBlockClick()
        {
            if (sourceInfo)
            {
                sourceInfo.OnClose();
            }

            PromptText.ShowWithKey("function_only_pc", PromptTextPosition.Up, 1.5f);
        }

        private void OnAudioBlockClick()
        {
            if (sourceInfo)
            {
                sourceInfo.OnClose();
            }

            PromptText.ShowWithKey("function_only_pc", PromptTextPosition.Up, 1.5f);
        }

        private void OnPhotoBlockClick()
        {
            if (sourceInfo)
            {
                sourceInfo.OnClose();
            }

            PromptText.ShowWithKey("function_only_pc", PromptTextPosition.Up, 1.5f);
        }

        /// <summary>
        /// When the pool's last cell is empty and not a special button, the first empty non-special
        /// cell is filled; the last cell itself qualifies, so the loop always finds one. Otherwise
        /// a whole new grid line is appended: one cell with the data plus maxRow - 1 blanks, and
        /// column grows by one. With maxRow 6, the next five calls then fill those blanks.
        /// </summary>
        private PCResourceDragItem AddItem(EditSourcePageItemData data, Action<PCResourceDragItem> clickEvent = null)
        {
            if (pCResourceDragItems.Count > 0 && pCResourceDragItems[pCResourceDragItems.Count - 1].ItemData == null &&
                !pCResourceDragItems[pCResourceDragItems.Count - 1].IsSpecialBtn)
            {
                foreach (PCResourceDragItem dragItem in pCResourceDragItems)
                {
                    if (dragItem.ItemData == null && !dragItem.IsSpecialBtn)
                    {
                        dragItem.SetData(data);
                        dragItem.ClickEvent = clickEvent ?? ItemClick;
                        return dragItem;
                    }
                }

                return null;
            }
            else
            {
                int all = maxRow;
                PCResourceDragItem item = CreateItem(data, clickEvent);
                item.SetData(data);
                while (all-- > 1)
                {
                    CreateItem(null);
                }

                column++;
                return item;
            }
        }

        /// <summary>
        /// Fetches the popup on first use, remembers the cell, and picks callbacks by page. The
        /// custom page offers delete and favorite, favorites offers delete, library deletes the
        /// group, and store deletes the shop entry. All, official and config pages offer favorite
        /// only, and sell is never offered. The popup is placed at the cell using the pointer
        /// event's camera.
        /// </summary>
        private void OnRightClick(PCResourceDragItem arg1, PointerEventData pointerEventData)
        {
            if (sourceInfo == null)
            {
                sourceInfo = RightClickSourceInfo.Instance;
            }

            rightClickItem = arg1;
            if (_currentPage == 10000)
            {
                sourceInfo.DeleteEvent = DeleteCustomBlock;
                sourceInfo.SellEvent = null;
                sourceInfo.AddFavorites = AddFavorites;
            }
            else if (_currentPage == 10001)
            {
                sourceInfo.DeleteEvent = DeleteFavorites;
                sourceInfo.AddFavorites = null;
                sourceInfo.SellEvent = null;
            }
            else if (_currentPage == 10002)
            {
                sourceInfo.AddFavorites = null;
                sourceInfo.DeleteEvent = OnDeleteLibraries;
                sourceInfo.SellEvent = null;
            }
            else if (_currentPage == 10004)
            {
                sourceInfo.AddFavorites = null;
                sourceInfo.DeleteEvent = OnStoreDelete;
                sourceInfo.SellEvent = null;
            }
            else if (_currentPage == 10003)
            {
                sourceInfo.AddFavorites = AddFavorites;
                sourceInfo.DeleteEvent = null;
                sourceInfo.SellEvent = null;
            }
            else if(_currentPage == officalStoreMaterialsId)
            {
                sourceInfo.AddFavorites = AddFavorites;
                sourceInfo.DeleteEvent = null;
                sourceInfo.SellEvent = null;
            }
            else
            {
                sourceInfo.AddFavorites = AddFavorites;
                sourceInfo.DeleteEvent = null;
                sourceInfo.SellEvent = null;
            }

            sourceInfo.RightClick(_currentPage, arg1.ItemData, arg1.GetComponent<RectTransform>(),
                pointerEventData.enterEventCamera);
        }

        /// <summary>
        /// Returns the id of the first tab that is on, in dictionary order, or -1 when none is.
        /// </summary>
        private int GetPageByToggle()
        {
            foreach (PageToggle toggle in _pageToggles.Values)
            {
                if (toggle.isOn)
                    return toggle.id;
            }

            return -1;
        }

        #endregion
    }
}
