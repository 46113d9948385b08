/*
 * Player store panel with three page toggles cloned from a hidden template. Each toggle reports
 * its page id back to OnToggleClick, which turns that toggle on and plays the page sound only when
 * the page changes. A successful login selects the other players' store page, and the close button
 * plays the close sound and hides the panel.
 */
using Newtonsoft.Json;
using Script.Manager;
using Script.Manager.GameAudio;
using Script.Module.Account;
using Script.Module.Friend;
using System.Collections.Generic;
using I2.Loc;
using Script.Config;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Common.Store
{
    public class PCPlayerStorePanel : CommonPanel
    {
        public Button closeBtn;
        public XToggle toggleItem;

        /// <summary>
        /// Page toggles by id; ids must be unique because Dictionary.Add throws on a duplicate key.
        /// </summary>
        private Dictionary<int, XToggle> toggles = new Dictionary<int, XToggle>();
        private const int OTHER = 1;
        private const int SELF = 2;
        private const int FAVOURITES = 3;

        /// <summary>
        /// -1 matches no page id, so the first selection after initialization always plays the page
        /// sound.
        /// </summary>
        private int lastToggleId = -1;

        protected override void OnInited()
        {
            base.OnInited();
            closeBtn.onClick.AddListener(OnClose);
            toggleItem.gameObject.SetActive(false);

            CreateToggle("玩家商店", OTHER);
            CreateToggle("我的商店", SELF);
            CreateToggle("收藏", FAVOURITES);
            lastToggleId = -1;

            _gameManager.GetModule<AccountModule>().LoginSuccessedEvent += OnLogin;
        }

        private void OnLogin()
        {
            OnToggleClick(OTHER);
        }
        
        private void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.CLOSEWINDOW);
            Hide();
        }
        
        private void CreateToggle(string toggleName, int id)
        {
            // Clones are added under the template's parent, while the template itself stays
            // inactive.
            var T = Instantiate(toggleItem, toggleItem.transform.parent, false);
            T.gameObject.SetActive(true);
            T.OnClick = OnToggleClick;
            T.SetPageId(id);
            T.GetComponentInChildren<Text>().text = toggleName;
            toggles.Add(id, T);
        }
        
        private void OnToggleClick(int id)
        {
            toggles[id].SetIsOn(true);
            if (id == lastToggleId) return;
            lastToggleId = id;
            
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.PAGE);
        }

        protected override void OnShow()
        {
            base.OnShow();
        }
    }
}
