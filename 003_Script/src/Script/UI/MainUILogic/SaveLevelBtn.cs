/*
 * Save button. A click shows a prompt with the setting_key_success key at the top of the screen,
 * plays the edit sound, then asks LevelManager to save the level. The prompt is shown before the
 * save call.
 */
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.UILogic.Common;
using Script.UILogic.MainUILogic;
using UnityEngine.UI;

namespace Script.UI.MainUILogic
{
    public class SaveLevelBtn : MainUI
    {
        void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnSaveLevel);
        }

        void OnSaveLevel()
        {
            PromptText.ShowWithKey("setting_key_success",10,PromptTextPosition.Up,1.5f);
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.EDIT);
            LevelManager.GetInstance().SaveLevel();
        }
    }
}
