/*
 * Asks for confirmation before uploading a local level and states how the level must be passed.
 * Show(levelId) stores the id, activates the prompt and scans the level's objects for revive
 * checkpoints and the special reward item to pick one of four pass-condition messages. OK opens
 * the upload panel through a UI event when the level's edit data allows upload, and otherwise
 * starts a local play of the level with LevelPlayUploadTrick; each button then hides the prompt.
 */
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.Level;
using Script.Manager.Level.LevelPlayTrick;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using Script.Module.GameReward;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UgcCore.EventCore;
using LevelLoader = Script.Manager.Level.LevelLoader;

namespace Script.UILogic.LevelFileListPanel
{
    public class LevelUploadPrompt : MonoBehaviour {
        public Button OkBtn;
        public Button CancelBtn;
        string _levelId;
        public Text PassLevelText;
        public GameObject AllRevivePoint;
        public Button CloseBtn;
        
        
        void Awake()
        {
            OkBtn.onClick.AddListener(OnOk);
            CancelBtn.onClick.AddListener(OnCancel);
            CloseBtn.onClick.AddListener(OnClose);
            AllRevivePoint.SetActive(false);
        }

        void OnClose()
        {
            Hide();
        }

        void OnCancel()
        {

            Hide();
        }

        private void OnOk()
        {
            LevelEditData editData = LevelManager.GetInstance().GetLocalLevelHandler().GetLevelEditData(_levelId);
            
            if (editData.CanBeUpload)
            {
                GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().DispatchEvent(new UploadLevelPanelEvent(UploadLevelPanelEvent.OpenUploadLevelPanel, _levelId));
            }
            else
            {
              // When upload is not yet allowed, the level is played locally with the upload trick
              // attached instead of the upload panel opening.
              LevelManager.GetInstance().PlayLevel(LevelLoader.LevelType.Local, _levelId, new LevelPlayUploadTrick());
                
            }

            Hide();
        }

        public void Show(string levelId)
        {
            _levelId = levelId;
            Show();
        }

        void Hide()
        {
            gameObject.SetActive(false);
            // Show only ever turns the revive point marker on, so hiding resets it for the next
            // level shown.
            AllRevivePoint.SetActive(false);
        }

        void Show()
        {
            gameObject.SetActive(true);
            LevelStageData levelStageData = LevelManager.GetInstance().GetLocalLevelHandler().GetLevelStageData(_levelId);
            var jsonData = DataConfigManager.GetInstance().GetConfigData<EditSourceListData>("edit_source_list_data");
            var starId = GameManager.GetInstance().GetModule<RewardModule>().GetSpecialRewardId();
            bool hasStar = false;
            bool hasAllRevivePoint = false;
            foreach (var v in levelStageData.ObjectDataList)
            {
                // Each object's SrcId is looked up in the edit_source_list_data config; a revive
                // checkpoint is matched first, so such an object is never also counted as the
                // star.
                var sourceItem = jsonData.GetEditSourceItemData(v.SrcId);
                if (sourceItem.Type == ObjectType.ReviveCheckPoint)
                {
                    hasAllRevivePoint = true;
                    AllRevivePoint.SetActive(true);
                }
                else if (v.SrcId == starId)
                {
                    hasStar = true;
                }
            }

            if (hasStar && hasAllRevivePoint)
                PassLevelText.text = "从起点出发，搜集所有星星并穿过所有复活点通关";
            else if (hasStar)
                PassLevelText.text = "从起始点出发，搜集所有星星并通关";
            else if (hasAllRevivePoint)
                PassLevelText.text = "从起始点出发通关，碰到所有复活点";
            else
                PassLevelText.text = "从起始点出发通关";
        }
    }
}
