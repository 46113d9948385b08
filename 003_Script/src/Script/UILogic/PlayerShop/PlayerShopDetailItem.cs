/*
 * A selectable thumbnail in a detail view. Turning its toggle on raises OnSelectedEvent with this
 * item, turning it off raises nothing, and SetData only swaps the shown sprite.
 */
using Script.Manager.Config;
using Script.Module;
using Script.Module.Resource;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.PlayerShop
{
    public class PlayerShopDetailItem : MonoBehaviour
    {
        public Image Thumb;
        public Toggle toggle;

        public Action<PlayerShopDetailItem> OnSelectedEvent;

        private void Awake()
        {
            if (toggle)
            {
                toggle.onValueChanged.AddListener(OnClick);
            }
        }

        private void OnDestroy()
        {
            // Clears subscribers on destroy so this object no longer references their handlers.
            OnSelectedEvent = null;
        }

        private void OnClick(bool isOn)
        {
            if (isOn)
            {
                OnSelectedEvent?.Invoke(this);
            }
        }

        public void SetData(Sprite sprite)
        {
            Thumb.sprite = sprite;
        }

        void InitView()
        {
            
        }
    }

}
