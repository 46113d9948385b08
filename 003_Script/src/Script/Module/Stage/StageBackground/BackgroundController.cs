/*
 * Scrolls the background items under its object in step with the camera. Awake moves the object to
 * z 50 and collects the IBackgroundItem components in its children. It wires each one to this
 * controller's events, stacks clones of the vertically looping ones, and subscribes to game, level
 * and camera events. In edit states the object only follows the camera sideways; in GamePlay each
 * frame's camera movement is passed to the items through PlayMove. Level play, replay and edit
 * setup reset the items and resend the level's background colour.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Game;
using Script.Manager.Game.State;
using Script.Manager.Level;
using Script.Module.View;
using UgcCore.CameraCore;
using UgcCore.EventCore;
using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore.Logic;
using UgcCore.TimerCore;
using UgcCore.Utils;
using UnityEngine;

namespace Script.Module.Stage.StageBackground
{
    public class BackgroundController : MonoBehaviour
    {
        private Vector3 currentPos;
        private Vector3 lastPos;
        private Vector3 detalPos;
        private GameCamera gameCamera;
        private bool isRun;
        public bool IsEditRun = false;
        private GameStateDefine gameStateDefine;
        private bool isInit = false;
        private Vector3 cameraStartPosition;
        public bool isCustom;
        private bool isCustomInit = false;
        private bool initDataCompelet = false;

        /// <summary>
        /// Maps each vertically looping source item to its stack: the source itself first, then its
        /// clones.
        /// </summary>
        private Dictionary<IBackgroundItem, List<IBackgroundItem>> groups = new Dictionary<IBackgroundItem, List<IBackgroundItem>>();
        /// <summary>
        /// Stacks must cover this many camera view heights; see CalculationGroup.
        /// </summary>
        private int mutil = 10;
        private bool IsStop = true;

        /// <summary>
        /// 背景的初始颜色
        /// </summary>
        public Color InitColor = Color.white;
        //回放原点
        private Vector3 playRunOriginStartPosition = new Vector3(8.7f, 5f,-10f);
        //回放开始应该在的位置
        private Vector3 playRunRealityStartPosition = new Vector3(10.7f, 6f, -10f);

        public event Action ResetPosition;

        public event Action<Vector3, bool> PlayMove;

        public event Action<Vector3> EditMove;

        public event Action ResetCalculationGroup;

        public event Action<CoreEvent> UpdateSpeed;

        public event Action<Color> OnColorChanged;

        /// <summary>
        /// Items are initialised and wired before events are registered and before
        /// ResetCameraPosition sets the gameplay baseline. The camera start position keeps the view
        /// start's x and y but takes the camera's current z.
        /// </summary>
        private void Awake()
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, 50);
            gameCamera = GameManager.GetInstance().GetApplication().AppCamera;
            isInit = false;
            InitVerticalGroups();
            gameStateDefine = GameManager.GetInstance().GetCurrentState();
            cameraStartPosition = new Vector3(gameCamera.ViewStartPosition.x, gameCamera.ViewStartPosition.y, gameCamera.GetPosition().z);
            RegisterEvent();
            ResetCameraPosition();
        }
        

        private void RegisterEvent()
        {
            GameManager.GetInstance().GameStateChangedEvent += OnGameStateChangedEvent;
            LevelManager.GetInstance().BackgroundColorToEvent += OnColorChange;
            LevelManager.GetInstance().LevelPlayEvent += resetPosition;
            LevelManager.GetInstance().LevelReplayEvent += OnReplay;
            LevelManager.GetInstance().LevelStartEvent += OnStartMove;
            LevelManager.GetInstance().LevelPassEvent += OnEndMove;
            LevelManager.GetInstance().LevelFailEvent += OnEnd;
            GameManager.GetInstance().GetApplication().AppCamera.CameraResizeEvent += OnCamearViewChange;
            GameManager.GetInstance().GetApplication().AddEventListener("speed_change", OnSpeedChanged);
            LevelManager.GetInstance().LevelEditPlayInitedEvent += OnLevelEditPlayInited;
            LevelManager.GetInstance().LevelEditInitedEvent += OnLevelEditPlayInited;
        }

        private void OnReplay() 
        {
            resetPosition();
        }

        private void FollowCamera()
        {
            // Takes the x of the view bounds, keeps the object's own height and pins z to 50, so
            // in edit states the background tracks the camera only sideways.
            Vector3 pos = gameCamera.GetViewBounds().position;
            pos.z = 50;
            pos.y = this.transform.position.y;
            transform.position = pos;
        }

        private void ResetToNowPositionEidtMove()
        {
            // Sends the camera's displacement from its start position, then the current level
            // colour. For example, a camera at (15, 5, -10) and a start at (10, 5, -10) give (5,
            // 0, 0).
            EditMove?.Invoke(gameCamera.GetPosition() - cameraStartPosition);
            OnColorChanged?.Invoke(LevelManager.GetInstance().BackgroundColor);
        }

        private void OnSpeedChanged(CoreEvent obj)
        {
            UpdateSpeed?.Invoke(obj);
        }

        private void OnCamearViewChange(float obj)
        {
            // Groups are recalculated on a view resize only in the Edit state.
            if (gameStateDefine != GameStateDefine.Edit) return;
            ResetCalculationGroup?.Invoke();
        }

        private void OnEnd(LevelFailInfo obj)
        {
            isRun = false;
        }

        private void OnEndMove(LevelPassInfo obj)
        {
            isRun = false;
        }

        private void RemoveAllEvent()
        {
            GameManager.GetInstance().GameStateChangedEvent -= OnGameStateChangedEvent;
            LevelManager.GetInstance().BackgroundColorToEvent -= OnColorChange;
            LevelManager.GetInstance().LevelReplayEvent -= OnReplay;
            LevelManager.GetInstance().LevelPlayEvent -= resetPosition;
            LevelManager.GetInstance().LevelPassEvent -= OnEndMove;
            LevelManager.GetInstance().LevelFailEvent -= OnEnd;
            GameManager.GetInstance().GetApplication().AppCamera.CameraResizeEvent -= OnCamearViewChange;
            GameManager.GetInstance().GetApplication().RemoveListener("speed_change", OnSpeedChanged);
            LevelManager.GetInstance().LevelEditPlayInitedEvent -= OnLevelEditPlayInited;
            LevelManager.GetInstance().LevelEditInitedEvent -= OnLevelEditPlayInited;
        }

        private void OnLevelEditPlayInited()
        {
            resetPosition();
            // After the reset, items get a PlayMove of one unit up with the flag set to true.
            PlayMove?.Invoke(new Vector3(0.0f, 1.0f, 0.0f), true);
        }

        private void OnStartMove()
        {
            isRun = true;
        }

        private void OnColorChange(Color color)
        {
            OnColorChanged?.Invoke(color);
        }

        private void OnDestroy()
        {
            RemoveAllEvent();
        }

        private void InitVerticalGroups()
        {
            // The children array is taken before any cloning, so clones made by CalculationGroup
            // are not processed again here. Each item is initialised before it is wired and
            // grouped.
            var verticalGroups = transform.GetComponentsInChildren<IBackgroundItem>();
            foreach (var b in verticalGroups)
            {
                b.Init();
                AddEvent(b);
                if (b.IsVerticalLoop)
                    CalculationGroup(b);
            }
            initDataCompelet = true;
        }

        /// <summary>
        /// 摄像机位置重置
        /// </summary>
        private void ResetCameraPosition()
        {
            // lastPos becomes the constant replay origin rather than the camera position, so the
            // first gameplay frame measures its delta from that origin.
            currentPos = gameCamera.GetPosition();

            lastPos = playRunOriginStartPosition;

            detalPos = currentPos - lastPos;
        }

        private void Update()
        {
            // Only GamePlay reaches the delta logic below. Edit and EditPlay only follow the
            // camera, and every other state does nothing.
            if (gameStateDefine == GameStateDefine.Empty) return;
            switch (gameStateDefine)
            {
                case GameStateDefine.Edit:
                case GameStateDefine.EditPlay:
                    FollowCamera();
                    return;
                case GameStateDefine.GamePlay:
                    break;
                default:
                    return;
            }

            currentPos = gameCamera.GetPosition();

            // This is the camera's movement since the last frame; lastPos then moves forward so
            // the next frame measures from here.
            detalPos = currentPos - lastPos;

            lastPos = currentPos;

            // On the first GamePlay frame, items first get the constant offset between the two
            // start positions, (2, 1, 0), with true. If the camera is not at the expected start,
            // they also get the rest of the movement with false. When lastPos still holds the
            // origin, detalPos minus that offset equals the camera position minus the expected
            // start.
            if (!isInit)
            {
                if (Vector3.Distance(currentPos, playRunRealityStartPosition) < 0.01f)
                    PlayMove?.Invoke(playRunRealityStartPosition - playRunOriginStartPosition, true);
                else
                {
                    PlayMove?.Invoke(playRunRealityStartPosition - playRunOriginStartPosition, true);
                    PlayMove?.Invoke(detalPos - (playRunRealityStartPosition - playRunOriginStartPosition), false);
                }


                isInit = true;
                return;
            }
            //根本不用移动，不处理
            if (detalPos.sqrMagnitude == 0) return;

            PlayMove?.Invoke(detalPos, false);
        }

        private void OnGameStateChangedEvent(GameStateDefine obj)
        {
            // Entering GamePlay turns the first-frame handling in Update back on, and entering
            // Empty resets the camera baseline.
            gameStateDefine = obj;
            switch (gameStateDefine)
            {
                case GameStateDefine.GamePlay:
                    isInit = false;
                    break;
                case GameStateDefine.Empty:
                    ResetCameraPosition();
                    break;
                default:
                    break;
            }
        }

        private void resetPosition()
        {
            // Clears isInit so the next GamePlay frame repeats the start alignment. Items are
            // reset before the baseline and colour are set again.
            isInit = false;
            ResetPosition?.Invoke();
            ResetCameraPosition();
            OnColorChanged?.Invoke(LevelManager.GetInstance().BackgroundColor);
        }

        private void AddEvent(IBackgroundItem backgroundItem)
        {
            // This runs for source items and for each clone, so every copy gets the same
            // notifications.
            ResetPosition += backgroundItem.ResetPosition;
            PlayMove += backgroundItem.PlayMove;
            ResetCalculationGroup += backgroundItem.ResetCalculationGroup;
            UpdateSpeed += backgroundItem.UpdateSpeed;
            OnColorChanged += backgroundItem.OnBackgroundColorChanged;
            EditMove += backgroundItem.EidtMove;
        }

        public void CalculationGroup(IBackgroundItem backgroundItem)
        {
            if (!groups.ContainsKey(backgroundItem))
            {
                groups.Add(backgroundItem, new List<IBackgroundItem>());
                groups[backgroundItem].Add(backgroundItem);
            }
            // Clones are added until the stack covers mutil view heights. For example, an item 4
            // high and a view 10 high need 4 × count ≥ 100, so the stack grows to 25 entries.
            while (groups[backgroundItem].Count * backgroundItem.Bounds.height < mutil * GameManager.GetInstance().GetApplication().AppCamera.GetViewBounds().height)
            {
                var next = Instantiate(backgroundItem.gameObject, transform);
                // Each clone goes count heights above the source, directly on top of the one
                // before, and takes a copy of the source's Bounds.
                next.transform.position = backgroundItem.gameObject.transform.position + Vector3.up * backgroundItem.Bounds.height * groups[backgroundItem].Count;
                var nextBackgroundItem = next.GetComponent<IBackgroundItem>();
                nextBackgroundItem.Bounds = backgroundItem.Bounds;
                groups[backgroundItem].Add(nextBackgroundItem);
                AddEvent(nextBackgroundItem);
                nextBackgroundItem.OnRepeatInit();
            }
        }
    }
}
