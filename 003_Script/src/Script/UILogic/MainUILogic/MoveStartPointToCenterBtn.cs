/*
 * A button that moves the edit start point to the grid point under the centre of the camera's
 * visible area.
 */
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Object;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.MainUILogic
{
    public class MoveStartPointToCenterBtn : MainUI
    {
        private int hatID;
        private int testID = 3;
        
        /// <summary>
        /// The listener is added in Awake rather than in OnInited.
        /// </summary>
        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(OnBtnClick);
        }

        private void OnBtnClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.EDIT);
            // The centre of the camera's view bounds in world space, converted to the stage's
            // reference grid point before the move.
            Vector2 centerPosition = GameManager.GetInstance().GetApplication().AppCamera.GetViewBounds().center;
            var gridPoint = GameManager.GetInstance().GetApplication().AppStage.GetRefGridPointByWorldPosition(centerPosition);
            ObjectManager.GetInstance().GetEditStartPoint().MoveTo(gridPoint);
        }
    }
}
