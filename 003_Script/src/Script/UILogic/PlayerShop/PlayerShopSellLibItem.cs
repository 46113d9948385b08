/*
 * One selectable entry in the group picker. SetData stores a group item and loads its thumbnail
 * from the user image path into a sprite sized to the image rect. Toggle changes and delete clicks
 * are forwarded to the owner through the two callback fields.
 */
using System;
using Script.Manager.Storage;
using Script.Manager.Storage.UserStorage;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.PlayerShop
{
    public class PlayerShopSellLibItem : MonoBehaviour
    {
        public Image Thumb;
        public GroupBlockUserDataItem Data;
        public Button DelBtn;
        public Toggle toggle;
        public Action<PlayerShopSellLibItem, bool> SellLibItemSelectedEvent;
        public Action<PlayerShopSellLibItem> DelEvent;
        private void Awake()
        {
            // Both controls are optional. A missing button or toggle leaves that callback unwired.
            if (DelBtn)
            {
                DelBtn.onClick.AddListener(OnDelBtn);
            }
            if (toggle)
            {
                toggle.onValueChanged.AddListener(OnClick);
            }
        }

        private void OnDestroy()
        {
            // Only the selection callback is cleared here. DelEvent keeps whatever was assigned to
            // it.
            SellLibItemSelectedEvent = null;
        }

        private void OnClick(bool isOn)
        {
            SellLibItemSelectedEvent?.Invoke(this, isOn);
        }

        private void OnDelBtn()
        {
            DelEvent?.Invoke(this);
        }

        public void SetData(GroupBlockUserDataItem data)
        {
            Data = data;
            InitView();
        }

        private void InitView()
        {
            var realPath = LocalStorageManager.GetInstance().GetUserImagePath(Data.Thumb);
            Thumb.sprite = Module.Resource.ResourceModule.CreateUISprite(realPath, Thumb.rectTransform.rect);
        }
    }
}
