/*
 * Runs an in-game debug panel whose controls write straight into game managers and static
 * settings: level gravity, speed and jump values, audio delay, block volume, vibration, server URL
 * and several overlays. Awake wires each control to its handler and starts the panel hidden.
 * ShowOrHide toggles the panel, and only when it becomes visible does InitToShow refresh the
 * counters and level fields from the current managers. The audio delay is kept in PlayerPrefs and
 * the music-line flag in a static, so both outlive the panel. A maintenance button removes edit
 * objects that duplicate another object's layer and position.
 */
using System.Collections.Generic;
using System.Linq;
using Script;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Object.ObjectLogic.UgcBlock;
using Script.Mobile;
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UgcCore.EventCore;
using UgcCore.StageCore.Gizmos;
using UgcCore.TimerCore;
using CodeStage.AdvancedFPSCounter;
using Script.UILogic.Account;

namespace Script.UILogic.DebugPanel
{
    public class DebugPanel : MonoBehaviour
    {
        public Text CurrentTime;
        public Text SpeedX;
        public Text SpeedY;
        public Text PositionX;
        public Text PositionY;
        public Text ObjectCount;
        public Text GridObjectCount;
        public Text MaxRightColumn;
        public Text UgcTotalCount;
        RectTransform _rectTransform;
        Player _player;
        public Toggle ShowMusicLineWhenPlay;
        public Toggle ShowDistance;
        public Toggle ShowFPS;
        public Toggle ShowAttackArea;
        public Toggle ShowPlayProgress;
        public Image ClosePanel;
        public Button ShowHideGridBtn;
        public Button ShowScreenRefLine;
        public Button ShowLocationBtn;
        public Button CheckAndDeleteDumplicateBtn;
        bool _showLocation;
        /// <summary>
        /// Static, so its value is shared and stays set while the panel is hidden; it is written
        /// only by OnShowMusicLine.
        /// </summary>
        public static bool IsShowMusicLine;
        public InputField InputFieldSpeedLevel;
        public InputField InputFieldGravity;
        public InputField InputFieldJumpHeight;
        public Dropdown ServerList;
        /// <summary>
        /// Stored in seconds under the PlayerPrefs key audio_delay, so it persists between runs;
        /// 0.33 is returned when nothing was saved, and the input field shows the value in
        /// milliseconds.
        /// </summary>
        public static float AudioDelay
        {
            get
            {
                return PlayerPrefs.GetFloat("audio_delay", 0.33f);
            }
            set
            {
                PlayerPrefs.SetFloat("audio_delay", value);
            }
        }
        public InputField InputFieldAudioDelay;
        public InputField InputFieldVibrateTime;
        public InputField InputFieldVibrateAmplitude;
        public InputField InputFieldBlockVolume;

        void Awake()
        {
            // Deactivates the panel so it starts hidden; the rest of Awake still runs and wires
            // the listeners.
            Hide();
            _rectTransform = GetComponent<RectTransform>();
            ShowHideGridBtn.onClick.AddListener(OnShowOrHideGrid);
            ShowScreenRefLine.onClick.AddListener(OnShowScreenRefLine);
            ShowLocationBtn.onClick.AddListener(OnShowLocation);
            ShowMusicLineWhenPlay.onValueChanged.AddListener(OnShowMusicLine);
            CheckAndDeleteDumplicateBtn.onClick.AddListener(OnCheckAndDeleteDumplicate);
            ShowDistance.onValueChanged.AddListener(OnShowDistance);
            InputFieldSpeedLevel.onEndEdit.AddListener(OnSpeedLevel);
            InputFieldGravity.onEndEdit.AddListener(OnGravity);
            InputFieldJumpHeight.onEndEdit.AddListener(OnJumpHeight);
            ShowFPS.onValueChanged.AddListener(OnShowFPS);
            InputFieldAudioDelay.onEndEdit.AddListener(OnAudioDelay);
            // Shows the saved delay in milliseconds, e.g. 0.33 s appears as 330, which is the unit
            // OnAudioDelay expects back.
            InputFieldAudioDelay.text = (AudioDelay * 1000).ToString();
            InputFieldVibrateTime.onEndEdit.AddListener(OnVibrateTime);
            InputFieldVibrateAmplitude.onEndEdit.AddListener(OnVibrateAmplitude);
            InputFieldBlockVolume.onEndEdit.AddListener(OnBlockVolume);
            ShowPlayProgress.onValueChanged.AddListener(OnShowPlayProgress);
            ServerList.onValueChanged.AddListener(OnServerChanged);
            // Creates the FPS counter if none exists and keeps it hidden until the ShowFPS toggle
            // turns it on.
            OnShowFPS(false);
            UIEventTrigger.Get(ClosePanel.gameObject).onClick += OnClose;
            ShowAttackArea.onValueChanged.AddListener((bool arg0) =>
            {
                PhysicsController.instance.showAttackArea = arg0;
            });
            otherPlayerBtn.onClick.AddListener(OnOtherPlayer);
        }

        void OnOtherPlayer()
        {
            // Text that is not a whole number makes long.Parse throw, so the other player panel
            // does not open and this panel stays visible.
            long id = long.Parse(otherPlayerId.text);
            (UIEventDispatcher.GetInstance().GetPanel<OtherPlayerPanel>()).Show(id);
            Hide();
        }
        public Button otherPlayerBtn;
        public InputField otherPlayerId;


        /// <summary>
        /// Index 1 to 3 picks a server URL; any other index leaves GameUrl as a fresh
        /// GameConfigInfo sets it, and that config is still applied.
        /// </summary>
        void OnServerChanged(int arg0)
        {
            GameConfigInfo config = new GameConfigInfo();
            switch (arg0)
            {
                case 1:
                    config.GameUrl = "http://203.0.113.11/app/";
                    break;
                case 2:
                    config.GameUrl = "http://game-server-west.example/app/";
                    break;
                case 3:
                    config.GameUrl = "http://192.168.1.131:8090/demo/";
                    break;
                default:
                    break;
            }

            Script.Manager.Config.GameConfigData.SetGameConfigInfo(config);
        }

        void OnShowPlayProgress(bool arg)
        {
            if (arg)
            {
                // The same method group is added and removed, so turning the toggle off
                // unregisters exactly this handler.
                Timer.AddFixedUpdateEvent(ShowProgressUpdate);
            }
            else
            {
                Timer.RemoveFixedUpdateEvent(ShowProgressUpdate);
            }
        }

        /// <summary>
        /// Each fixed update shows the player's x as a percentage of the level's MaxRightColumn,
        /// e.g. x = 50 with MaxRightColumn = 200 gives 25; it does nothing while no level handler
        /// or stage data is present.
        /// </summary>
        void ShowProgressUpdate(float time)
        {
            if (LevelManager.GetInstance().GetLevelHandler() == null)
            {
                return;
            }

            LevelStageData levelStageData = LevelManager.GetInstance().GetCurrentLevelStageData();
            if (levelStageData == null)
            {
                return;
            }

            var progress = (float) (ObjectManager.GetInstance().GetPlayer().GetPosition().x / levelStageData.MaxRightColumn * 100);
            PromptText.Show(progress.ToString(),0.8f,1.5f);
            
        }

        void OnBlockVolume(string arg0)
        {
            // Parses the text as a float with no empty check and passes it straight to the audio
            // manager.
            AudioManager.GetInstance().SetBlockVolume(System.Single.Parse(arg0));
        }

        void OnVibrateAmplitude(string arg0)
        {
            // Empty input is ignored; otherwise the value is parsed as an int into the static
            // vibration setting, which OnEnable reads back into the field.
            if (string.IsNullOrEmpty(arg0))
            {
                return;
            }

            MobileUtils.Amplitude = int.Parse(arg0);
        }

        void OnVibrateTime(string arg0)
        {
            if (string.IsNullOrEmpty(arg0))
            {
                return;
            }

            MobileUtils.VibrateTime = int.Parse(arg0);
        }

        void OnAudioDelay(string arg0)
        {
            try
            {
                // Input is read as whole milliseconds and stored as seconds, e.g. 250 becomes
                // 0.25; input that does not parse as an int is logged and the stored delay stays
                // unchanged.
                AudioDelay = int.Parse(arg0)/1000.0f;
            }
            catch (System.Exception e)
            {
                Debug.Log("==============" + e.Message);
            }

        }

        /// <summary>
        /// Refreshes the vibration fields each time the panel is enabled, so they show the current
        /// static values rather than earlier edits.
        /// </summary>
        void OnEnable()
        {
            InputFieldVibrateTime.text = MobileUtils.VibrateTime.ToString();
            InputFieldVibrateAmplitude.text = MobileUtils.Amplitude.ToString();
        }

        void OnJumpHeight(string arg0)
        {
            if (string.IsNullOrEmpty(arg0))
            {
                return;
            }

            // The jump value is parsed as a float, unlike gravity and speed level, which are
            // parsed as ints.
            LevelManager.GetInstance().SetCurrentJumpSpeed(float.Parse(arg0));
        }

        void OnShowFPS(bool isOn)
        {
            // Creates a GameObject carrying the counter when none exists; the line after relies on
            // AFPSCounter.Instance then referring to it.
            if (!AFPSCounter.Instance)
            {
                GameObject go = new GameObject("FPS");
                go.AddComponent<AFPSCounter>();
            }
            AFPSCounter.Instance.gameObject.SetActive(isOn);
        }

        void OnGravity(string arg0)
        {
            if (string.IsNullOrEmpty(arg0))
            {
                return;
            }

            // The emptiness check uses the callback argument, but the parsed value comes from the
            // field's own text.
            LevelManager.GetInstance().SetCurrentGravity(int.Parse(InputFieldGravity.text));
        }

        void OnSpeedLevel(string _level)
        {
            if (string.IsNullOrEmpty(_level))
            {
                return;
            }

            LevelManager.GetInstance().SetCurrentSpeedLevel(int.Parse(InputFieldSpeedLevel.text));
        }

        void OnShowDistance(bool arg0)
        {
            if (arg0)
            {
                PhysicsController.instance.GenerateDistanceTags();
            }
            else
            {
                PhysicsController.instance.ClearDistanceTags();
            }
        }

        void OnShowMusicLine(bool arg0)
        {
            IsShowMusicLine = arg0;
        }

        void OnCheckAndDeleteDumplicate()
        {
            // Keeps one object of each group that shares a layer index and position but has
            // different ids, and removes the rest; the enumeration is copied into lists first so
            // removals do not change what is iterated.
            IEnumerable<EditObject> editObjects = ObjectManager.GetInstance().GetEditObjects();
            List<EditObject> list = editObjects.ToList();
            List<EditObject> list2 = editObjects.ToList();
            // Holds indexes already removed, so a removed object is never taken as the one to
            // keep; with A, B and C at one spot, A removes B and C, then B and C are skipped.
            List<int> chk = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                EditObject e1 = list2[i];
                if (chk.Contains(i))
                {
                    continue;
                }

                for (int j = 0; j < list2.Count; j++)
                {
                    EditObject e2 = list2[j];
                    if (e1.GetId() != e2.GetId() && e1.GetLayerIndex() == e2.GetLayerIndex() &&
                        e1.GetPosition() == e2.GetPosition())
                    {
                        ObjectManager.GetInstance().RemoveObject(e2);
                        chk.Add(j);
                    }
                }
            }
        }

        void OnClose(GameObject obj)
        {
            Hide();
        }

        void OnShowLocation()
        {
             ObjectManager.GetInstance().GetEditObjects();
            
            _showLocation = !_showLocation;

            
        }


        void OnShowScreenRefLine()
        {
           GameManager.GetInstance().GetApplication().AppCamera.RefLineVisible();
        }
        void OnShowOrHideGrid()
        {
            // Flips the visibility of the stage's reference grid gizmo each time the button is
            // clicked.
            StageGizmosBase stageGizmosBase = GameManager.GetInstance().GetApplication().AppStage.GetGizmos<StageGizmosRefGrid>();
            bool visible = stageGizmosBase.Visible;
            stageGizmosBase.Visible = !visible;
        }

        public void ShowOrHide()
        {
            // Toggles activity, and InitToShow refreshes the contents only when the panel ends up
            // visible.
            gameObject.SetActive(!gameObject.activeInHierarchy);
            if (gameObject.activeInHierarchy)
            {
                InitToShow();
            }
        }

        void InitToShow()
        {
            // Moves the panel to the end of its sibling list so it draws above the other UI under
            // the same parent.
            _rectTransform.SetAsLastSibling();
            ObjectCount.text = ObjectManager.GetInstance().GetEditObjectCount().ToString();
            // Level-dependent fields are filled only while a level handler exists; otherwise they
            // keep whatever text they last had.
            if (LevelManager.GetInstance().GetLevelHandler() != null)
            {
                MaxRightColumn.text = LevelManager.GetInstance().GetCurrentLevelStageData().MaxRightColumn.ToString();
                GridObjectCount.text = GameManager.GetInstance().GetApplication().ObjectHolder.GetGridObjectCount()
                    .ToString();
                LevelPlayerData levelPlayerData = LevelManager.GetInstance().GetCurrentLevelPlayerData();
                if (levelPlayerData != null)
                {
                    InputFieldSpeedLevel.text = levelPlayerData.SpeedLevel.ToString();
                    InputFieldGravity.text = levelPlayerData.Gravity.ToString();
                    InputFieldJumpHeight.text = levelPlayerData.JumpHeight.ToString();
                }
            }

            InputFieldBlockVolume.text = AudioManager.GetInstance().GetBlockVolume().ToString();

            // Sums the inner counts of every UgcBlock object; when the manager returns no
            // dictionary the total shown is 0.
            Dictionary<int,EditObject> editObjects =  ObjectManager.GetInstance().GetObjectListByType(ObjectType.UgcBlock);
            int total = 0;
            if (editObjects != null)
            {
                foreach (var v in editObjects.Values)
                {
                    total += (v as UgcBlock).GetInnerCount();
                }
            }
            UgcTotalCount.text = total.ToString();
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
