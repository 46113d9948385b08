/*
 * A button that leaves level editing. If the level is marked modified, an OK/Cancel alert appears
 * first and only OK continues. Otherwise it leaves at once. Leaving dispatches a "level_leave"
 * event and then asks LevelManager to quit edit mode.
 */
using Script.Events;
using Script.GameEditor.EditorAction;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.UILogic.Component;
using UgcCore.EventCore;
using UnityEngine.UI;

namespace Script.UILogic.MainUILogic
{
    public class ReturnBtn : MainUI
    {
        /// <summary>
        /// The listener is added in Start rather than in OnInited.
        /// </summary>
        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnReturn);
        }

        private void OnReturn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.RETURN);
            
            if (EditAction.IsLevelModified)
            {
                Alert.ShowWithKey("setting_quit_info", AlertShowType.OK_Cancel, null, (arg) =>
                {
                    // Any close result other than OK leaves the user in the editor.
                    if (arg == AlertCloseType.OK)
                    {
                        _uiEventCenter.DispatchEvent(new LevelEditEvent("level_leave"));
                        ConfirmQuit();
                    }
                }, AlertStyle.Default);
            }
            else
            {
                _uiEventCenter.DispatchEvent(new LevelEditEvent("level_leave"));
                ConfirmQuit();
            }
        }

        protected override void OnEditState()
        {
            base.Visible = true;
        }

        private void ConfirmQuit()
        {
            LevelManager.GetInstance().QuitEditLevel();   
        }
    }
}
