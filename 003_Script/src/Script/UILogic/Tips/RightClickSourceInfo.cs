/*
 * A single shared right-click context menu for resource items. Callers assign the DeleteEvent,
 * AddFavorites and SellEvent callbacks, then call RightClick with the item and its on-screen
 * RectTransform. Each button is shown only when its callback is set. Favorite and sell invoke
 * their callback and close at once, while delete first asks for confirmation through an alert.
 * Tips and TipsMusic read Instance and skip showing while this menu is active.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;
using UgcCore.UICore;


using Script.Manager.Game;
using Script.UILogic.Component;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;

namespace Script.UILogic.Tips
{
    public class RightClickSourceInfo : UIMonoBehaviour, IDeselectHandler, ISelectHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public RectTransform parentRectTransform;
        public Button favorites;
        public Button delete;
        public Button sell;

        public Action<EditSourcePageItemData> DeleteEvent;
        public Action<EditSourcePageItemData> AddFavorites;
        public Action<EditSourcePageItemData> SellEvent;

        private string titel;
        private EditSourcePageItemData itemData;

        public static RightClickSourceInfo Instance { get; private set; }

        /// <summary>
        /// Set by Enter or OnSelect and cleared only by Exit. While it is true, Close leaves the
        /// menu open, but OnClose still hides it.
        /// </summary>
        private bool isEnter = false;

        private float lastTime = 0;

        private void Awake()
        {
            Instance = this;
            favorites.onClick.AddListener(OnFavorites);
            delete.onClick.AddListener(OnDelete);
            sell.onClick.AddListener(OnSell);

            gameObject.SetActive(false);
        }

        private void Update()
        {
            // Update runs only while the menu is active, so any left-button press outside
            // parentRectTransform closes it. A press on the menu itself keeps it open.
            if (Input.GetMouseButtonDown(0) && !RectTransformUtility.RectangleContainsScreenPoint(parentRectTransform, Input.mousePosition))
            {
                OnClose();
            }
        }

        public void OnCancel()
        {
            OnClose();
        }

        private void OnSell()
        {
            SellEvent?.Invoke(itemData);
            OnClose();
        }

        private void OnDelete()
        {
            // The alert appears only when a delete callback exists, and the menu closes either
            // way. AlertShow later passes the itemData stored by RightClick.
            if (DeleteEvent != null)
            {
                Alert.ShowWithKey("source_page_delete_res", AlertShowType.OK_Cancel, null, AlertShow); 
            }
            OnClose();
        }

        private void AlertShow(AlertCloseType closeType)
        {
            if (closeType == AlertCloseType.OK)
            {
                DeleteEvent.Invoke(itemData);
            }
        }

        private void OnFavorites()
        {
            AddFavorites?.Invoke(itemData);
            OnClose();
        }

        /// <summary>
        /// Callbacks must be assigned before this call, because button visibility is decided here
        /// from whether each one is null.
        /// </summary>
        public void RightClick(int currentPageId, EditSourcePageItemData editSourcePageItemData, RectTransform rectTransform, Camera camera)
        {
            this.itemData = editSourcePageItemData;
            UpdataPosition(rectTransform, camera);

            favorites.gameObject.SetActive(AddFavorites != null);
            delete.gameObject.SetActive(DeleteEvent != null);
            sell.gameObject.SetActive(SellEvent != null);

            this.gameObject.SetActive(true);
        }

        private void UpdataPosition(RectTransform rectTransform, Camera camera)
        {
            if (_canvas == null)
            {
                _canvas = GameManager.GetInstance().GetApplication().AppUiCanvas;
            }
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(camera, rectTransform.position);
            Vector2 pos = Vector2.zero;
            // Flips the menu to the left of the target when its scaled width would pass the right
            // screen edge. For example, with screen x 1800, width 200 and scale 1 on a 1920-wide
            // screen, 2000 > 1920, so the x offset is -200.
            if (screenPos.x + parentRectTransform.rect.width * _canvas.GetUiScaleRatio() > Screen.width)
            {
                pos.x = -parentRectTransform.rect.width;
            }
            else
            {
                pos.x = 0;
            }
            // Raises the menu by half its height only when its scaled height still fits above the
            // bottom of the screen below the target point. Otherwise y is kept.
            if (screenPos.y - parentRectTransform.rect.height * _canvas.GetUiScaleRatio() > 0)
            {
                pos.y = parentRectTransform.rect.height / 2;
            }
            else
            {
                pos.y = 0;
            }
            // The menu first takes the target's world position, then the offset is added in
            // anchored canvas units.
            parentRectTransform.position = rectTransform.position;
            parentRectTransform.anchoredPosition += pos;

        }


        public void OnClose()
        {
            this.gameObject.SetActive(false);
        }

        public void Close()
        {
            if (isEnter)
                return;

            OnClose();
        }

        public void OnSelect(BaseEventData eventData)
        {
            isEnter = true;
        }

        public void OnDeselect(BaseEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }


        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void Enter()
        {
            isEnter = true;
        }

        public void Exit()
        {
            isEnter = false;
        }

        public override int GetLayerIndex()
        {
            return 3;
        }
    }
}
