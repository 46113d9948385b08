/*
 * A cell in a PC resource list that shows a resource thumbnail, passes its toggle, long-press,
 * right-click and special-button input to callbacks set by its owner, and shows hover tips. Awake
 * wires the LongPressToggle. SetData stores the item, and UpdateView then works out a thumbnail
 * path from the page id and custom type, loads the sprite and fills the EditSourceData that the
 * hover tip reads. SetSprite clears the data and turns the cell into a special button. Pointer
 * enter picks the custom-image tip or the general tip, and pointer exit closes both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using I2.Loc;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Level;
using Script.Manager.Storage;
using Script.UILogic.Tips;
using UgcCore.EventCore;

using UgcCore.ResourcesCore;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LevelLoader = Script.Manager.Level.LevelLoader;

namespace Script.UILogic.SourceList.PC
{
    /// <summary>
    /// Needs a LongPressToggle and a RectTransform on the same GameObject, because Init fetches
    /// them with GetComponent and uses the toggle without a null check.
    /// </summary>
    public class PCResourceDragItem : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
    {
        private LongPressToggle toggle;

        private RectTransform rectTransform;

        /// <summary>
        /// A null item, or one with SrcId at or below zero, counts as an empty cell, and UpdateView
        /// hides the whole GameObject for it.
        /// </summary>
        public EditSourcePageItemData ItemData { get; protected set; }

        public Image DragImage;

        public Image typeImage;

        public System.Action<PCResourceDragItem> ClickEvent;
        public System.Action<PCResourceDragItem> CancleEvent;
        public System.Action<PCResourceDragItem> LongPressEvent;
        public System.Action<PCResourceDragItem> LongPressCancelEvent;

        public System.Action<PCResourceDragItem, PCResourceDragItem> SwapEvent; //交换事件

        /// <summary>
        /// Row goes in x and column goes in y, as set by SetPosition.
        /// </summary>
        public Vector2 GridPosition { get; protected set; }

        public System.Action<PCResourceDragItem, PointerEventData> OnRightClick;
        public System.Action onSpecialClick;

        public GameObject newObj;

        /// <summary>
        /// Only SetSprite sets this to true, and SetData clears it, so loading any data drops
        /// special-button mode.
        /// </summary>
        bool isSpecialBtn = false;
        public bool IsSpecialBtn
        {
            get
            {
                return isSpecialBtn;
            }
        }

        /// <summary>
        /// Created lazily and reused for every item this cell shows; OnPointerEnter passes it to
        /// Tips.
        /// </summary>
        EditSourceData editSourceData;

        public Sprite physicTypeSprite;

        public Sprite decorateTypeSprite;

        public Sprite bossTypeSprite;
        void Awake()
        {
            Init();
        }

        /// <summary>
        /// Subclasses that override this must keep the listener wiring, because the click, cancel
        /// and long-press callbacks only fire through it.
        /// </summary>
        protected virtual void Init()
        {
            toggle = GetComponent<LongPressToggle>();
            rectTransform = GetComponent<RectTransform>();

            toggle.onValueChanged.AddListener(OnValueChange);
            newObj.SetActive(false);

            toggle.longPress.AddListener(OnLongPress);
            toggle.longPressCancel.AddListener(OnLongPressCancel);
        }

        void OnLongPressCancel()
        {
            LongPressCancelEvent?.Invoke(this);
        }

        void OnLongPress()
        {
            LongPressEvent?.Invoke(this);
        }

        /// <summary>
        /// ClickEvent fires only when the toggle turns on, ClickEvent is set and the item has a
        /// nonzero SrcId. Every other case, including turning on an empty cell, invokes CancleEvent
        /// directly, so the owner must assign it first.
        /// </summary>
        void OnValueChange(bool arg0)
        {
            if (arg0 && ClickEvent != null && ItemData != null && ItemData.SrcId != 0)
            {
                ClickEvent.Invoke(this);
                return;
            }

            CancleEvent.Invoke(this);
        }

        public void SetPosition(int row, int column)
        {
            GridPosition = new Vector2(row, column);
        }

        public void SetData(EditSourcePageItemData itemData)
        {
            isSpecialBtn = false;
            ItemData = itemData;
            UpdateView();
        }

        /// <summary>
        /// Clears the data, which makes UpdateView hide the cell.
        /// </summary>
        public void Reset()
        {
            SetData(null);
        }

        protected virtual void UpdateView()
        {
            if (!DragImage)
            {
                return;
            }

            // For example, an item with SrcId 0 turns the toggle off, makes it non-interactive and
            // deactivates the cell.
            if (ItemData == null || ItemData.SrcId <= 0)
            {
                toggle.isOn = false;
                toggle.interactable = false;
                DragImage.gameObject.SetActive(false);
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            toggle.interactable = true;

            string path = "";
            bool cover = true;
            typeImage.gameObject.SetActive(false);
            // On page 10000 the path comes from the custom type. Image uses Thumb and shows a
            // badge chosen from the user custom image whose id is parsed from parameters. Voice
            // and Other set cover to false, so their sprites skip the shared cache.
            if (ItemData.PageId == 10000)
            {
                switch (ItemData.type)
                {
                    case CustomType.Image:
                        path = ItemData.Thumb;
                        typeImage.gameObject.SetActive(true);
                        switch ((UIEventDispatcher.GetInstance().
                            GetPanel<CustomModulePanel>().GetUserCustomInamgeData().GetData(int.Parse(ItemData.parameters.ToString())).type))
                        {
                            case ModelType.Physics:
                                typeImage.sprite = physicTypeSprite;
                                break;
                            case ModelType.Decorte:
                                typeImage.sprite = decorateTypeSprite;
                                break;
                            case ModelType.Boss:
                                typeImage.sprite = bossTypeSprite;
                                break;
                        }
                        break;
                    case CustomType.Voice:
                        path = ItemData.ThumbPath;
                        cover = false;
                        break;
                    case CustomType.Other:
                        // Other thumbnails are resolved inside the local level image directory.
                        LevelSourceHandler handler =new LevelSourceHandler(LevelLoader.LevelType.Local,"");
                        path = Path.Combine(handler.GetImageDirectoryPath(""),ItemData.Thumb);
                        cover = false;
                        break;
                }
            }
            else if (ItemData.PageId == 10002)
            {

                // Pages 10002 and 10004 both resolve Thumb through the user image path.
                path = LocalStorageManager.GetInstance().GetUserImagePath(ItemData.Thumb);
            }
            else if (ItemData.PageId == 10004)
            {
                path = LocalStorageManager.GetInstance().GetUserImagePath(ItemData.Thumb);
            }
            else
            {
                path = ItemData.ThumbPath;
            }


            // A missing file hides only the image and returns before the tip data is refreshed;
            // the cell itself stays active and interactable.
            if (!File.Exists(path))
            {
                DragImage.gameObject.SetActive(false);
                return;
            }

            DragImage.gameObject.SetActive(true);
            
            // Cover sprites are built once per path and shared by all cells through the static
            // cache, so a file rewritten at the same path keeps its old sprite. Non-cover sprites
            // are rebuilt from disk on every call.
            if(cover){
                if (!pathToSpriteDictionary.ContainsKey(path))
                {
                    pathToSpriteDictionary.Add(path, ImageUtil.CreateSprite(File.ReadAllBytes(path), DragImage.rectTransform.rect));
                }

                DragImage.sprite = pathToSpriteDictionary[path];
            }else {
                DragImage.sprite = ImageUtil.CreateSprite(File.ReadAllBytes(path), DragImage.rectTransform.rect);
            }
            
            
            
            if (editSourceData == null)
            {
                editSourceData = new EditSourceData();
            }

            editSourceData.Details = ItemData.DescriptionKey;
            editSourceData.Name = ItemData.NameKey;
            editSourceData.Icon = DragImage.sprite;
            // Size is written as x and y of the configured size, so a size of (2, 3, 1) gives
            // "2x3". SrcIds that are not in the config give an empty string.
            Dictionary<int, ObjectResourceItemData> data = DataConfigManager.GetInstance().
                GetResourcesConfigData().GetObjectResourceItemDatas();
            if (data.ContainsKey(ItemData.SrcId))
            {
                Vector3 v = data[ItemData.SrcId].GetSize();
                editSourceData.Size = v.x + "x" + v.y;
            }
            else
            {
                editSourceData.Size = "";
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance and lives as long as the class; nothing here
        /// removes entries.
        /// </summary>
        static Dictionary<string, Sprite> pathToSpriteDictionary = new Dictionary<string, Sprite>();

        
        /// <summary>
        /// Image items always get the custom tip. Other items show the general tip only when
        /// NameKey is non-empty.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (ItemData != null)
            {
                if (ItemData.type == CustomType.Image)
                {
                    ShowCustomImageTips(eventData);
                    return;
                }
                if(string.IsNullOrEmpty(ItemData.NameKey))return;
                Tips.Tips.Instance.Show(editSourceData, eventData.enterEventCamera, rectTransform);
            }
        }

        /// <summary>
        /// int.Parse throws if parameters is not an integer string. With width 4 and height 2 the
        /// size line reads the lowercased translation, then ":4*2". The type text stays empty for
        /// any model type other than the three handled.
        /// </summary>
        private void ShowCustomImageTips(PointerEventData eventData)
        {
            int id = int.Parse(ItemData.parameters.ToString());
            var data = UIEventDispatcher.GetInstance().GetPanel<CustomModulePanel>().GetUserCustomInamgeData().GetData(id);
            CustomModelItem item =
              Script.Manager.Config.DataConfigManager.GetInstance().GetCustomModelListConfigData().GetDataById(data.originId);

            string size = LocalizationManager.GetTranslation("custom_symbol_size");
            string type = "";
            switch (data.type)
            {
                case ModelType.Physics:
                    type = LocalizationManager.GetTranslation("custom_module_physics");
                    break;
                case ModelType.Decorte:
                    type = LocalizationManager.GetTranslation("custom_module_decorte");
                    break;
                case ModelType.Boss:
                    type = LocalizationManager.GetTranslation("custom_module_boss");
                    break;
            }
            if (TipsInformation.Instance)
                TipsInformation.Instance.Show(data.name,
                    size.ToLower() + ":" + data.width + "*" + data.height,
                    type, ImageUtil.CreateSprite(item.IconPath, new Rect(0, 0, 120, 120)), gameObject.GetComponent<RectTransform>(),eventData.enterEventCamera);
        }

        /// <summary>
        /// SetData(null) runs first because it hides the GameObject and clears isSpecialBtn; the
        /// lines after it show the cell again and set special mode last.
        /// </summary>
        public void SetSprite(Sprite sprite)
        {
            SetData(null);
            DragImage.sprite = sprite;
            DragImage.gameObject.SetActive(true);
            this.gameObject.SetActive(true);
            isSpecialBtn = true;
        }

        /// <summary>
        /// A right click closes the general tip and turns the toggle on before OnRightClick runs,
        /// so OnValueChange (and ClickEvent, if it applies) runs first. A left click calls
        /// onSpecialClick only in special mode, and there it must be assigned.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                Tips.Tips.Instance.Close();
                if (OnRightClick != null && ItemData != null)
                {
                    toggle.isOn = true;
                    OnRightClick(this, eventData);
                }
            }
            else if (isSpecialBtn && eventData.button == PointerEventData.InputButton.Left)
            {
                if (IsSpecialBtn)
                {
                    onSpecialClick();
                } 
            }
            
        }

        public bool IsSelected()
        {
            return toggle.isOn;
        }

        public void CloseToggle()
        {
            toggle.isOn = false;
        }

        /// <summary>
        /// Both tip kinds are closed, because OnPointerEnter may have opened either one.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            Tips.Tips.Instance.Close();
            if (TipsInformation.Instance)
            {
                TipsInformation.Instance.Close();
            }
        }
    }
}
