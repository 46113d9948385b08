/*
 * Lets the player pick a portrait from the portrait_data config. Each show rebuilds the grid from
 * the config, reusing child objects named by portrait id and creating missing ones from itemGo.
 * Clicking an item stores it and raises OnSelectChanged with its sprite. Confirm sends the
 * selected id to AccountModule.SetPlayerIcon and raises OnConfirm, then closes the same way as the
 * close button, which hides the view and raises OnClose.
 */
using System;
using System.Collections.Generic;
using Script.Config.ConfigData;
using UnityEngine;
using UnityEngine.UI;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Module.Resource;
using Script.Manager;
using Script.Module.Account;
using ConfigData = Script.Config.ConfigData;

namespace Script.UILogic.Account
{
    public class PortraitSelectView : BaseView
    {
        //角色头像列表
        public Transform itemRoot;
        public GameObject itemGo;
        public Button confirmBtn;
        public Button closeBtn;
        public Action<PortraitData, Sprite> OnSelectChanged;
        public Action<PortraitData> OnConfirm;
        public Action OnClose;


        /// <summary>
        /// Last clicked portrait; it is not reset when the view is shown again, so confirming
        /// without a new click reuses the earlier choice.
        /// </summary>
        private PortraitData selectedIcon;

        private void Awake()
        {
            closeBtn.onClick.AddListener(OnCloseBtn);
            confirmBtn.onClick.AddListener(OnConfirmBtn);
            GameManager.GetInstance().GetModule<AccountModule>().UpdatePlayerSuccessEvent += OnUpdatePlayerSuccess;
        }

        private void OnCloseBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLOSEWINDOW);
            this.Hide();
            OnClose?.Invoke();
        }

        protected override void OnInited()
        {
            base.OnInited();
        }

        private void OnConfirmBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            if (selectedIcon != null)
            {
                GameManager.GetInstance().GetModule<AccountModule>().SetPlayerIcon(selectedIcon.Id.ToString());
                OnConfirm?.Invoke(selectedIcon);
            }

            // Confirm always closes, even with nothing selected, so both the click sound and the
            // close sound play.
            OnCloseBtn();
        }

        private void OnUpdatePlayerSuccess(AccountInfo obj)
        {
        }

        protected override void OnShow()
        {
            InitItem();
        }

        private void InitItem()
        {
            // Every child is hidden first, so entries no longer in the config stay hidden.
            foreach (Transform child in itemRoot)
            {
                child.gameObject.SetActive(false);
            }

            List<PortraitData> records = DataConfigManager.GetInstance()
                .GetConfigData<PortraitConfigData>("portrait_data").datas;
            foreach (var portrait in records)
            {
                // Children are named by portrait id, so existing items are found and reused, and
                // each sprite is created only when its item is first created.
                Transform tf = itemRoot.Find(portrait.Id.ToString());
                if (tf == null)
                {
                    GameObject temp = Instantiate(itemGo, itemRoot, false);
                    tf = temp.transform;
                    Image icon = tf.Find("Icon").GetComponent<Image>();

                    icon.sprite = ResourceModule.CreateUISprite(GameConfigData.GetPortraitPath(portrait.IconPath), icon.rectTransform.rect);
                }

                tf.gameObject.name = portrait.Id.ToString();
                tf.gameObject.SetActive(true);
                // Clearing the listeners before adding one stops repeated shows from stacking
                // click handlers.
                tf.GetComponent<Button>().onClick.RemoveAllListeners();
                // The lambda captures this iteration's portrait and tf, so each button reports its
                // own portrait and icon sprite.
                tf.GetComponent<Button>().onClick.AddListener(() =>
                {
                    AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
                    selectedIcon = portrait;
                    OnSelectChanged?.Invoke(portrait, tf.Find("Icon").GetComponent<Image>().sprite);
                });
            }
        }
    }
}
