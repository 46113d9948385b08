/*
 * Countdown screen shown before an upload test run of a level. The upload_level_start event
 * supplies the level's trick object and test type, then opens the panel. On show it builds an
 * instruction text and tells LevelManager to delay the level start. It then counts down in fixed
 * updates and hides itself near the end. It uses layer 4 and returns false from OnKeyDown for
 * every key.
 */
using I2.Loc;
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.Game;
using Script.Manager.Level;
using Script.Manager.Level.LevelPlayTrick;
using Script.Manager.Object;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UgcCore.TimerCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic
{
    public class UploadLevelWaitingPanel : CommonPanel
    {
        public Text Info;
        public Text CountDown; 
        /// <summary>
        /// Seconds left in the countdown. It is reset to 4.9 on every show.
        /// </summary>
        float _totalIndex = 4.9f;

        LevelPlayUploadTrick _uploadTrick;
        UploadLevelTestType _testType; 
        public override int GetLayerIndex()
        {
            return 4; 
        }

        public override bool OnKeyDown(string keyString)
        {
            return false;
        }

        protected override void OnInited()
        {
            base.OnInited();
            _uiEventCenter.AddEventListener("upload_level_start",OnWaiting);
            // Hidden right after registering, so it only appears when the upload event arrives.
            Hide();
            CountDown.gameObject.SetActive(false);
        }

        void OnWaiting(CoreEvent obj)
        {
            var uploadTestEvent = obj as UploadLevelTestEvent;
            _uploadTrick = uploadTestEvent.LevelTrick;
            _testType = uploadTestEvent.TestType;
            Show();
        }

        protected override void OnShow()
        {
            var tips = "";
            // For a full run the text asks the player to start from the starting point. It adds
            // collecting all rare items and passing all revive points only when the level has
            // them, then ends with clearing the level.
            if (_testType == UploadLevelTestType.ThroughAll)
            {
                tips = "请你从起始点出发";
                if (_uploadTrick.HasReward)
                {
                    tips += ",获得所有稀有道具";
                }

                if (_uploadTrick.HasRevivePoint)
                {
                    tips += ",穿过所有复活点";
                }

                tips += "并通关";
            }
            else
            {
                // Example: if GetCurrentPointIndex returns 2, the text asks the player to start
                // from revive point 2 and clear the level.
                tips = "请您从复活点" + _uploadTrick.GetCurrentPointIndex()+"出发并通关";
            }

            Info.text = tips; 
            _totalIndex = 4.9f;
            // Example: 4.9 minus 1 gives a start delay of 3.9 seconds, the same time after which
            // the countdown below reaches 1 and hides the panel.
            LevelManager.GetInstance().SetLevelStartDelay(_totalIndex-1,true);
            // Removing first keeps repeated shows from registering the handler twice, which would
            // make the countdown run twice as fast.
            Timer.RemoveFixedUpdateEvent(OnFixedUpdate);
            Timer.AddFixedUpdateEvent(OnFixedUpdate);
        }

        void SetCountDown()
        {
        }

        void OnFixedUpdate(float time)
        {
            _totalIndex -= time;
            // The countdown stops at 1 rather than 0, matching the 3.9-second start delay set in
            // OnShow.
            if (_totalIndex <= 1)
            {
                Timer.RemoveFixedUpdateEvent(OnFixedUpdate);
                Hide();
            }
        }
    }
}
