/*
 * Revive dialog opened by the revive_event UI event. Each time it shows, it reads the revive
 * points from ReviveModule. It then activates either the revive button or the get-revive button,
 * depending on whether ReviveModule reports that a revive is possible. Replay hides the panel and
 * restarts the level through LevelManager. Revive asks ReviveModule to revive, then hides.
 */
using I2.Loc;
using Script.Config.ConfigData;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Module.Revive;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic
{
    public class ReviveLogic : CommonPanel
    {
        public Button ReplayBtn;
        public Button ReviveBtn;
        public Button GetReviveBtn;
        public Text ReviveCount;

        protected override void OnInited()
        {
            base.OnInited();
            ReplayBtn.onClick.AddListener(OnReplay);
            ReviveBtn.onClick.AddListener(OnRevive);
            GetReviveBtn.onClick.AddListener(OnGetRevive);
            _uiEventCenter.AddEventListener("revive_event",OnReviveLevel);
        }

        void OnReviveLevel(CoreEvent obj)
        {
            Show();
        }

        void OnGetRevive()
        {
            
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Read on every show, so the count reflects the module's value at the moment the
            // dialog opens.
            ReviveCount.text = _gameManager.GetModule<ReviveModule>().GetRevivePoint().ToString();
            bool isCanRevive = _gameManager.GetModule<ReviveModule>().GetCanRevive(); 
            // Exactly one of the two buttons is active at a time.
            ReviveBtn.gameObject.SetActive(isCanRevive);
            GetReviveBtn.gameObject.SetActive(!isCanRevive);
        }

        void OnReplay()
        {
            Hide();
            LevelManager.GetInstance().ReplayLevel();
        }

        void OnRevive()
        {
            _gameManager.GetModule<ReviveModule>().Revive();
            Hide();
        }
    }
}
