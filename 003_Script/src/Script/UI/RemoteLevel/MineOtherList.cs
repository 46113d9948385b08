/*
 * Lists the user's recently played or kept levels, chosen by two toggles. Each handler stores its
 * flag and the matching SearchCarefullyType. Turning a toggle on plays a click, resets
 * visableCount, shows the list and scrolls to the top; turning one off hides the list only when
 * both flags are false. Reflash asks GameRequestModule for ten levels of the current type on page
 * currentPage.
 */
using UnityEngine;
using UnityEngine.UI;
using Script.UILogic.RemoteLevel;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Net;

namespace Script.UI.RemoteLevel
{
public class MineOtherList : LevelList {

    public bool isPlayed;
    public bool isLiked;

    public void OnPlayed(bool isOn) {
        isPlayed = isOn;
        // Set even when the toggle turns off, so m_RemoteLevelType ends up as the type of
        // whichever handler ran last.
        m_RemoteLevelType = SearchCarefullyType.RECENT_PLAYED;
        if (isOn) {
            Script.Manager.GameAudio.AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
            visableCount = 0;
            OnShow();
            ResetVerticalPostion();
        } else {
            if (isPlayed == false && isLiked == false)
                this.OnHide();
        }
    }

    public void OnLiked(bool isOn) {
        isLiked = isOn;
        m_RemoteLevelType = SearchCarefullyType.KEEP;
        if (isOn) {
            Script.Manager.GameAudio.AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
            visableCount = 0;
            OnShow();
            ResetVerticalPostion();
        } else {
            if (isPlayed == false && isLiked == false)
                this.OnHide();
        }
    }

    protected override void Reflash() {
        GetRemoteLevel1Message message = new GetRemoteLevel1Message { type = m_RemoteLevelType.ToString(), sort = 0, pageSize = 10, pageNo = currentPage };
        GameManager.GetInstance().GetModule<Script.Module.GameRequestModule>().GetRemoteLevel(message);
    }
}
}
