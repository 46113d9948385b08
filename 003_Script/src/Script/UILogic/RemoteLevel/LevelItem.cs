/*
 * List entry for a remote level. It shows the user's progress, offers deletion in some list types,
 * and sends clicks as events to the app's UI event center. Tapping the entry dispatches a
 * LevelInfoEvent, the event type LevelInfoPanel reads to open the details.
 */
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.GameAudio;
using Script.Manager.Game;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.RemoteLevel
{
    /// <summary>
    /// 关卡列表元素
    /// </summary>
    public class LevelItem : RemoteLevelListItemBase
    {
        public GameObject ProcessGo;
        public Text ProcessText;
        public Button ItemBtn;
        public Button DeleteBtn;

        protected override void Init()
        {
            base.Init();
            // Each button is optional; a missing reference simply skips its listener.
            if (ItemBtn)
            {
                ItemBtn.onClick.AddListener(OnItem);
            }

            if (DeleteBtn)
            {
                DeleteBtn.onClick.AddListener(OnDeleteClick);
            }
        }

        protected override void UpdateView()
        {
            base.UpdateView();
            if (ProcessGo)
            {
                // Progress shows only for a positive userSchedule, and the text treats negatives
                // as zero; for example, -1 shows "0%" and 35 shows "35%".
                ProcessGo.SetActive(_info.userSchedule > 0);
            }
            
            if (ProcessText)
            {
                ProcessText.text = $"{(_info.userSchedule <= 0 ? 0 : _info.userSchedule)}%";
            }

            if(DeleteBtn)
            {
                // Deleting is offered for the player's uploads (LocalFirst) and played levels.
                DeleteBtn.gameObject.SetActive(LevelItemType==(int)DownLoadRemoteLevelEvent.ItemType.LocalFirst
                    || LevelItemType==SearchCarefullyType.RECENT_PLAYED);
            }
        }



        /// <summary>
        /// Left empty, so praise updates do not change this item.
        /// </summary>
        protected override void UpdatePraise(PraiseInfo praiseInfo)
        {
        }

        private void OnItem()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().DispatchEvent(new LevelInfoEvent(this));
        }

        private void OnDeleteClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            // A played level is taken off the played list with its local copy; an upload is withdrawn.
            GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().DispatchEvent(new DeleteRemoteLevelEvent(_info,
                LevelItemType == SearchCarefullyType.RECENT_PLAYED ? DeleteRemoteLevelEvent.ShowDeleteLocalRemoteLevel : DeleteRemoteLevelEvent.ShowDeleteRemoteLevel));
        }
    }
}
