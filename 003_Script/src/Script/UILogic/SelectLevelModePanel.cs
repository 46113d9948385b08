/*
 * Panel for picking the kind of level to create. Each mode button dispatches a create_level
 * CreateLevelInfoPanelEvent carrying a new LevelInfo with only Mode set. The parkour button sends
 * Parkour, the rung button Free, and the flight-shoot button Shooter. Dispatching does not close
 * the panel. Closing happens through the close button, with a sound, or through the close area,
 * silently.
 */
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UnityEngine.UI;

namespace Script.UILogic
{
    public class SelectLevelModePanel: CommonPanel
    {
        public Button closeArea;
        public Button closeBtn;
        public Button parkourBtn;
        public Button rungActionBtn;
        public Button flightShootBtn;
        protected override void OnInited()
        {
            base.OnInited();
            closeBtn.onClick.AddListener(OnClose);
            closeArea.onClick.AddListener(Hide);
            parkourBtn.onClick.AddListener(OnParkour);
            rungActionBtn.onClick.AddListener(OnRung);
            flightShootBtn.onClick.AddListener(OnShoot);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Making it the last sibling draws it above the other children of its parent each time
            // it opens.
            transform.SetAsLastSibling();
        }

        void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
            Hide();
        }

        void OnShoot()
        {
            UIEventDispatcher.GetInstance().Dispatch(new CreateLevelInfoPanelEvent("create_level", new LevelInfo
            {
                Mode = LevelMode.Shooter
            }));
        }

        void OnRung()
        {
            // The rung button maps to LevelMode.Free.
            UIEventDispatcher.GetInstance().Dispatch(new CreateLevelInfoPanelEvent("create_level", new LevelInfo
            {
                Mode = LevelMode.Free
            }));
        }

        void OnParkour()
        {
            UIEventDispatcher.GetInstance().Dispatch(new CreateLevelInfoPanelEvent("create_level",new LevelInfo
            {
                    Mode = LevelMode.Parkour
            }));
        }
    }
}
