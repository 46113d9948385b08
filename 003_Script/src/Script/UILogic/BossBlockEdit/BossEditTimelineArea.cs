/*
 * Timeline panel for a boss's key frames: one toggle bar per frame and duration segments, plus
 * loop, trigger-way and be-hit controls that write straight into the shared BossEditCopyData.
 * SetData binds the data, builds views for the frames of its linked list in order, and selects the
 * first bar. Selecting a bar or segment raises an event and updates the stage's boss-position
 * gizmos, which are fetched when the level manager raises LevelEditEvent. A delete asks for
 * confirmation first. It then merges the removed frame's duration into its predecessor, or for the
 * last frame clears the predecessor's track and segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Script.Manager.Game;
using Script.Manager.Level;
using Script.Module.Stage.Gizmos;
using Script.UILogic.BossBlockEdit.BossPropertyFieldsPanelImplements;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Script.UILogic.BossBlockEdit
{
    public class BossEditTimelineArea : MonoBehaviour
    {
        public ToggleGroup             BarGroup;
        public HorizontalLayoutGroup PositionContainer;
        public BossEditPositionDuration    DurationArea;
        public BossEditPositionBar PositionBar;
        public BossEditPositionBar PositionStartBar;
        public Button         AddBtn;
        public Button         DelBtn;
        public Button         PlayBtn;
        public Button         StopBtn;
        public GameObject             Bg;

        public event Action<BossKeyFrame> FrameBarSelectedEvent;

        /// <summary>
        /// This is the data's own FrameList, so removals here change the data. Its first node is
        /// the start position, which OnDeleteBar refuses to delete.
        /// </summary>
        private LinkedList<BossKeyFrame>    _frameList;
        /// <summary>
        /// Created in ParsePositionList, so SetData must run before anything reads it. DoDeleteInfo
        /// removes the segment of the new last frame.
        /// </summary>
        private Dictionary<BossKeyFrame, BossEditPositionDuration>      _durationList;
        private Dictionary<BossKeyFrame, BossEditPositionBar> _barList;

        /// <summary>
        /// The bar whose toggle is on; null when OnBarSelected reports a bar turning off.
        /// </summary>
        private          BossEditPositionBar              _currentBar;

        public event Action<BossKeyFrame> DurationAreaSelectedEvent;

        public event Action AddBarEvent;
        public event Action<BossKeyFrame> RemoveBarEvent;
        /// <summary>
        /// Null until LevelEditEvent has fired, and every gizmo call depends on it.
        /// </summary>
        private StageBossPositionGizmos _bossPositionGizmos;
        private BossEditCopyData        _bossData;
        public Toggle LoopToggle;
        public Scrollbar HScrollbar;
        public Dropdown TriggerWay;
        public Toggle BeHitEffect;


        public event Action EmptySelectEvent;
        private void Awake()
        {
            _barList = new Dictionary<BossKeyFrame, BossEditPositionBar>();
            DelBtn.onClick.AddListener(OnDeleteBar);
            AddBtn.onClick.AddListener(OnAddBar);
            LoopToggle.onValueChanged.AddListener(OnValueChanged);
            UIEventTrigger.Get(Bg).onClick += OnClickEmpty;
            LevelManager.GetInstance().LevelEditEvent += OnLevelEdit;
            TriggerWay.onValueChanged.AddListener(OnTriggerChanged);
            BeHitEffect.onValueChanged.AddListener(OnBeHitEffect);

        }

        private void OnBeHitEffect(bool arg0)
        {
            _bossData.EnableBeHitEffect = arg0;
        }

        private void SetDefaultTriggerWay()
        {
            if (_bossData.TriggerWay != BossTriggerWay.None)
            {
                // A stored trigger way takes priority. Assigning the dropdown fires onValueChanged
                // when the value differs, so OnTriggerChanged writes the chosen default back into
                // the data.
                TriggerWay.value = (int)_bossData.TriggerWay;
                return;
            }

            LevelMode type = LevelManager.GetInstance().GetLevelMode();

            // With no stored way, Free mode defaults to a delay from battle start and every other
            // mode to battle start.
            if (type == LevelMode.Free)
            {
                TriggerWay.value = (int) BossTriggerWay.DelayFromBattleStart;
                return;
            }
            TriggerWay.value = (int)BossTriggerWay.BattleStart;
        }

        private void OnTriggerChanged(int arg0)
        {
            // The dropdown option index is cast directly, so the option order must match the
            // BossTriggerWay values.
            _bossData.TriggerWay = (BossTriggerWay) arg0;
        }

        private void OnValueChanged(bool arg)
        {
            _bossData.Loop = arg;
        }

        private void OnClickEmpty(GameObject obj)
        {
            // With no bar on, a background click does nothing. Otherwise it turns the on toggles
            // off, rebuilds all gizmos and reports an empty selection.
            if (BarGroup.AnyTogglesOn())
            {
                foreach (Toggle activeToggle in BarGroup.ActiveToggles())
                {
                    activeToggle.isOn = false;
                }

                _bossPositionGizmos.CreateAll();
                EmptySelectEvent?.Invoke();
            }
        }

        public void OnLevelEdit()
        {
            _bossPositionGizmos = GameManager.GetInstance().GetApplication().AppStage.GetGizmos<StageBossPositionGizmos>();
        }

        private void OnAddBar()
        {
            AddBarEvent?.Invoke();
        }

        private void OnDeleteBar()
        {
            // With no bar selected, a prompt is shown instead of a dialog.
            if (_currentBar == null)
            {
                PromptText.ShowWithKey("boss_block_empty_key_position", PromptTextPosition.Up);
                return;
            }

            // The first frame is the start position and cannot be removed.
            if (_currentBar.GetNodeInfo() == _frameList.First.Value)
            {
                PromptText.ShowWithKey("boss_block_can_not_delete_start_position", PromptTextPosition.Up);
                return;
            }

	        // The frame is taken when delete is pressed; the selection may change while the dialog
	        // is open.
	        BossKeyFrame currentInfo = _currentBar.GetNodeInfo();
	        Component.Alert.ShowWithKey("boss_block_confirm_delete_position", Component.AlertShowType.OK_Cancel, null, (type) =>
	        {
		        // Cancel leaves the frame untouched.
		        if (type == Component.AlertCloseType.Cancel)
		        {
			        return;
		        }

		        DoDeleteInfo(currentInfo);
	        });
        }

        private void DoDeleteInfo(BossKeyFrame currentInfo)
        {

            // Assumes the frame has a predecessor; OnDeleteBar already refuses the first frame
            // before asking.
            BossKeyFrame previous = _frameList.Find(currentInfo).Previous.Value;
            // Removing the last frame makes its predecessor the new end. Its duration drops to 0,
            // its track is reset and its segment is destroyed.
            if (currentInfo == _frameList.Last.Value)
            {
                DeleteInfo(currentInfo);
                previous.Duration = 0;
                previous.Track = new BossPropertyFieldsPanelImplements.TrackData();
                DestroyImmediate(_durationList[previous].gameObject);
                _durationList.Remove(previous);
                
            }
            else
            {
                // Otherwise the removed time is added to the predecessor, so the sum of durations
                // is unchanged, e.g. 2 and 3 become 5.
                previous.Duration += currentInfo.Duration;
                _durationList[previous].Resize();
                DeleteInfo(currentInfo);
            }
        }

        private void DeleteInfo(BossKeyFrame info)
        {
            // Each view is removed only if registered. The Unity null check also skips objects
            // that were already destroyed.
            if (_barList.ContainsKey(info))
            {
                BossEditPositionBar bar = _barList[info];
                if (bar != null)
                {
                    DestroyImmediate(bar.gameObject);
                }

                _barList.Remove(info);
            }

            if (_durationList.ContainsKey(info))
            {
                BossEditPositionDuration durationArea = _durationList[info];
                if (durationArea != null)
                {
                    DestroyImmediate(durationArea.gameObject);
                }
                _durationList.Remove(info);
            }

            // The frame then leaves the data list and its gizmo flag is removed by name.
            // RemoveBarEvent fires last, after the frame is already gone.
            _frameList.Remove(info);
            _bossPositionGizmos.RemovePositionFlag(info.Name);
            RemoveBarEvent?.Invoke(info);
        }

        public void SetData(BossEditCopyData bossData)
        {
           _bossData =  bossData;
           // The list is shared, not copied.
           _frameList = bossData.FrameList;
 
            ParsePositionList();
            // First() throws if no bar was created.
            _barList.First().Value.SetSelected(true);
            LoopToggle.isOn = bossData.Loop;
            BeHitEffect.isOn = bossData.EnableBeHitEffect;
            SetDefaultTriggerWay();
        }

        private void ParsePositionList()
        {
            // The segment dictionary is rebuilt on every SetData.
            _durationList = new Dictionary<BossKeyFrame, BossEditPositionDuration>();
            for (LinkedListNode<BossKeyFrame> node = _frameList.First; node != null; node = node.Next)
            {
                CreateOne(node.Value);
            }

        }

        public void CreateNew(BossKeyFrame info)
        {
            CreateOne(info);
     
           
            // Scrolls the timeline to its far end and redraws every gizmo.
            HScrollbar.value = 1;
            _bossPositionGizmos.CreateAll();
        }

        public void CreateOne(BossKeyFrame info)
        {
        }

        private void OnDurationSelected(bool isSelected, BossEditPositionDuration area)
        {
            // Only a segment turning on is reported; turning off does nothing.
            if (isSelected)
            {
                DurationAreaSelectedEvent?.Invoke(area.GetNodeInfo());
                _bossPositionGizmos.SelectTrack(area.GetNodeInfo());
            }
        }

        private BossEditPositionBar CreateBar(BossKeyFrame info)
        {
            // Returns the existing bar, so a frame never gets two.
            if (_barList.ContainsKey(info))
            {
                return _barList[info]; // 防止重复创建
            }

            // The first bar created uses the start-bar prefab, and all later ones use the normal
            // bar.
            BossEditPositionBar bar = Instantiate(_barList.Count > 0?PositionBar:PositionStartBar, PositionContainer.transform);
            bar.SetInfo(info);
            bar.SetGroup(BarGroup);
            bar.SelectedEvent += OnBarSelected;
            _barList.Add(info, bar);
            return bar;
        }
        private void OnBarSelected(bool isSelectd, BossEditPositionBar bar)
        {
            // The same handler serves both on and off. Off clears the current bar and cancels the
            // gizmo selection.
            _currentBar = isSelectd ? bar : null;
            if (isSelectd)
            {
                FrameBarSelectedEvent?.Invoke(bar.GetNodeInfo());
                _bossPositionGizmos.Select(bar.GetNodeInfo().Name);
            }
            else
            {
                _bossPositionGizmos.Cancel();
            }
        }


        public void Hide()
        {
        }

        public void UpdateDuration(BossKeyFrame bossKeyFrame)
        {
            // Throws KeyNotFoundException for a frame without a segment.
            _durationList[bossKeyFrame].Resize();
        }

        public void SelectBar(BossKeyFrame bossKeyFrame)
        {
            if (_barList.TryGetValue(bossKeyFrame, out BossEditPositionBar bar))
            {
                // If the bar was off, turning it on runs OnBarSelected through the toggle's change
                // event.
                bar.SetSelected(true);
            }
        }
    }
}
