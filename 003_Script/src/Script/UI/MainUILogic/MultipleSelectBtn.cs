/*
 * Button that plays the edit sound on click and dispatches an enter_multiple_select
 * MultipleSelectEvent through the UI event centre inherited from MainUI, for listeners of that
 * event.
 */
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.GameAudio;
using Script.UILogic.MainUILogic;
using UgcCore.EventCore;
using UnityEngine.UI;

namespace Script.UI.MainUILogic
{
    public class MultipleSelectBtn : MainUI
    {
        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(OnBtnClick);
        }

        void OnBtnClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.EDIT);
            _uiEventCenter.DispatchEvent(new MultipleSelectEvent("enter_multiple_select"));
        }
    }
}
