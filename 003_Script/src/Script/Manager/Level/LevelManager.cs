/*
 * Acts as the single coordinator for levels: it picks the handler (local, remote or internal) that
 * backs the current level, drives editing, playing, quitting, pausing, reviving and backgrounds,
 * and creates, copies, saves and uploads levels. The chosen handler is kept in
 * _currentLevelHandler, so most getters and savers work on whatever level was last loaded or
 * created. Entry points that load a level wait, one frame at a time, until ObjectManager finishes
 * its async deletion of the previous stage. Playing runs PlayLevel, DoLoadLevel, OnLevelLoaded,
 * then the start delay and OnLevelStart. OnGameInited must run first, since it builds the configs,
 * delay, player and start point.
 */
#region

using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Script.GameEditor;
using Script.GameEditor.EditorAction;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.Game.State;
using Script.Manager.GameAudio;
using Script.Manager.Level.LevelLoader;
using Script.Manager.Level.LevelPlayTrick;
using Script.Manager.Net;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Storage;
using Script.Module.GameReward;
using Script.Module.Revive;
using Script.Module.Stage;
using Script.Module.Stage.Gizmos;
using Script.Module.Stage.StageBackground;
using Script.UILogic.Component;
using UgcCore.DataCore;
using UgcCore.ObjectCore;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore;
using UgcCore.TimerCore;
using UgcCore.Utils;
using Script.Version;
using UnityEngine;
using UgcCore.Enums;

#endregion

namespace Script.Manager.Level
{
    /// <summary>
    /// 关卡管理
    /// </summary>
    public class LevelManager : ManagerBase
    {
        /// <summary>
        /// The single instance is built when the type is first used, so the three handlers exist
        /// before any other member runs.
        /// </summary>
        private static readonly LevelManager _instance = new LevelManager();

        /// <summary>
        /// The constructor is private so GetInstance is the only way in; it registers exactly one
        /// handler per LevelType, and any type not added here makes the handler lookups return
        /// null.
        /// </summary>
        private LevelManager()
        {
            _levelLoaderDictionary.Add(LevelType.Local, new LocalLevelHandler());
            _levelLoaderDictionary.Add(LevelType.Remote, new RemoteLevelHandler());
            _levelLoaderDictionary.Add(LevelType.Internal, new InternalLevelHandler());
        }

        #region 编辑关卡内关卡起始点相关

        /// <summary>
        /// 编辑关卡关卡起点
        /// </summary>
        private EditStartPoint _editStartPoint;

        /// <summary>
        /// Holds the stage layout config ("stage_data"), such as the ground row, extra columns and
        /// camera offset; it is null until OnGameInited runs.
        /// </summary>
        private StageConfigData _stageConfigData;

        /// <summary>
        /// Holds the level defaults config ("level_data"), which supplies the default music and
        /// ground for new levels; it is null until OnGameInited runs.
        /// </summary>
        private LevelConfigData _levelConfigData;

        #endregion

        /// <summary>
        /// 主角
        /// </summary>
        private Player _mainPlayer;

        /// <summary>
        /// 开始延时控制
        /// </summary>
        private TimerDelay _startDelay;

        /// <summary>
        /// The handler for the level now being edited or played; the quit methods set it back to
        /// null, and most getters below read through it, so they fail or return null or defaults
        /// between sessions.
        /// </summary>
        private LevelHandlerBase _currentLevelHandler;

        /// <summary>
        /// Maps each LevelType to its handler; it is filled once in the constructor and only read
        /// afterwards.
        /// </summary>
        private readonly Dictionary<LevelType, LevelHandlerBase> _levelLoaderDictionary =
            new Dictionary<LevelType, LevelHandlerBase>();

        /// <summary>
        /// True while PauseLevel has set the time scale to zero; it guards against pausing twice
        /// and against resuming a level that was never paused.
        /// </summary>
        private bool _isLevelPause;
        /// <summary>
        /// True while a delayed ResumeLevel(float) is counting down, so a second delayed or
        /// immediate resume is ignored until the timer fires.
        /// </summary>
        private bool _isWaitingForResume;

        /// <summary>
        /// Holds the container whose background build is in progress, so OnBackgroundContentCreated
        /// can unsubscribe and read the built background.
        /// </summary>
        private ForeBackgroundContainer _backgroundContainer;

        public static LevelManager GetInstance()
        {
            return _instance;
        }

        #region 通用

        /// <summary>
        /// 当前关卡类型
        /// </summary>
        public LevelType CurrentLevelType { get; private set; }

        /// <summary>
        /// 关卡开始状态（游戏模式下）
        /// </summary>
        public bool IsLevelStarted { get; private set; }

        #endregion

        #region 编辑

        /// <summary>
        /// 进入编辑关卡之前如果有入口（关卡库，关卡制作）
        /// </summary>
        public event System.Action LevelEditEvent;

        /// <summary>
        /// 进入编辑关卡并且资源准备完成之后触发
        /// </summary>
        public event System.Action LevelEditInitedEvent;

        /// <summary>
        /// 编辑时点击播放事件 true开始，false停止
        /// </summary>
        public event System.Action<bool> LevelEditPlayEvent;

        /// <summary>
        /// 编辑关卡游戏内初始化完毕后触发
        /// </summary>
        public event System.Action LevelEditPlayInitedEvent;

        /// <summary>
        /// 退出编辑关卡事件
        /// </summary>
        public event System.Action LevelEditQuitEvent;

        /// <summary>
        /// Raised by QuitLevel when play mode is left, before the handler and trick are cleared.
        /// </summary>
        public event System.Action LevelPlayQuitEvent;

        #endregion

        #region 存储相关

        /// <summary>
        /// 创建关卡
        /// </summary>
        public event System.Action<LevelCreateType> LevelCreatedEvent;

        /// <summary>
        /// 重命名关卡
        /// </summary>
        public event System.Action LevelRenameEvent;

        /// <summary>
        /// 复制关卡
        /// </summary>
        public event System.Action<string, string> LevelCopyComplete;

        /// <summary>
        /// 删除关卡
        /// </summary>
        public event System.Action<string> LevelDeleteEvent;

        /// <summary>
        /// 保存之前
        /// </summary>
        public event System.Action LevelBeforeSaveEvent;

        /// <summary>
        /// 保存关卡
        /// </summary>
        public event System.Action LevelSaveEvent;

        /// <summary>
        /// 上传关卡成功
        /// </summary>
        public event System.Action<string> LevelUploadSuccessEvent;

        /// <summary>
        /// 上传关卡失败
        /// </summary>
        public event System.Action LevelUploadFailedEvent;

        /// <summary>
        /// 下载关卡成功
        /// </summary>
        public event System.Action<string> DownloadRemoteLevelSuccessEvent;

        /// <summary>
        /// 下载关卡失败
        /// </summary>
        public event System.Action<string> DownloadRemoteLevelFailedEvent;

        /// <summary>
        /// 关卡存储
        /// </summary>
        public LocalLevelHandler GetLocalLevelHandler()
        {
            // Shortcut for the local handler, which owns editable levels stored on this device.
            return GetHandler<LocalLevelHandler>(LevelType.Local);
        }

        /// <summary>
        /// 获取关卡处理器
        /// </summary>
        /// <param name="type"></param>
        public T GetHandler<T>(LevelType type) where T : LevelHandlerBase
        {
            // The cast is unchecked, so asking for a T that does not match the registered
            // handler's type throws InvalidCastException.
            if (_levelLoaderDictionary.TryGetValue(type, out var handler))
            {
                return (T)handler;
            }

            // An unregistered type yields null, since T is a reference type.
            return default;
        }

        /// <summary>
        /// Same lookup as GetHandler but with no cast, so it suits callers that only hold a
        /// LevelType.
        /// </summary>
        public LevelHandlerBase GetLevelHandlerByType(LevelType type)
        {
            if (!_levelLoaderDictionary.TryGetValue(type, out var handler))
            {
                return null;
            }

            return handler;
        }

        /// <summary>
        /// Returns null before any level is edited, played or created, and after a quit.
        /// </summary>
        public LevelHandlerBase GetLevelHandler()
        {
            return _currentLevelHandler;
        }

        #endregion

        #region 游戏

        /// <summary>
        /// 点击播放前触发
        /// </summary>
        public event System.Action<string> LevelBeforePlayEvent;

        /// <summary>
        /// 运行之前自动创建关卡事件
        /// </summary>
        public event System.Action LevelPlayEvent;

        /// <summary>
        /// 游戏内容
        /// </summary>
        public event System.Action LevelPlayInitedEvent;

        /// <summary>
        /// 关卡开始
        /// </summary>
        public event System.Action LevelStartEvent;

        /// <summary>
        /// 刷新关卡
        /// </summary>
        public event System.Action LevelReplayEvent;

        /// <summary>
        /// 暂停关卡
        /// </summary>
        public event System.Action LevelPauseEvent;

        /// <summary>
        /// 恢复关卡
        /// </summary>
        public event System.Action LevelResumeEvent;

        /// <summary>
        /// Raised by LevelCanBeUpload(true) with the current level id.
        /// </summary>
        public event System.Action<string> LevelCanBeUploadedEvent;

        #endregion

        /// <summary>
        /// 关卡通过
        /// </summary>
        public event System.Action<LevelPassInfo> LevelPassEvent;

        /// <summary>
        /// 关卡失败
        /// </summary>
        public event System.Action<LevelFailInfo> LevelFailEvent;

        /// <summary>
        /// 关卡复活主角（在检查点刷新）
        /// </summary>
        public event System.Action<int> LevelReviveEvent;

        /// <summary>
        /// 关卡复活后主角后事件
        /// </summary>
        public event System.Action LevelAfterReviveEvent;

        /// <summary>
        /// 设置背景色
        /// </summary>
        public event System.Action<Color> BackgroundColorToEvent;

        /// <summary>
        /// 背景色
        /// </summary>
        public Color BackgroundColor { get; private set; }

        /// <summary>
        /// 音乐保存事件
        /// </summary>
        public event System.Action LevelAudioSavedEvent;

        /// <summary>
        /// 背景色处理
        /// </summary>
        /// <param name="newColor"></param>
        public void BackgroundColorTo(Color newColor)
        {
            // The color is stored before the event fires, so listeners that read BackgroundColor
            // see the new value.
            BackgroundColor = newColor;
            BackgroundColorToEvent?.Invoke(newColor);
        }

        /// <summary>
        /// Raised after a background finishes building and its initial color has been applied.
        /// </summary>
        public event System.Action BackgroundChangedEvent;

        /// <summary>
        /// 当前关卡的跑道方式处理器，运行，奔跑，走
        /// </summary>
        public LevelPlayTrickBase CurrentTrick { get; private set; }

        /// <summary>
        /// 关卡校验事件
        /// </summary>
        public event System.Action<LevelValidateResult> LevelValidateEvent;

        /// <summary>
        /// Must run before any level work: it loads the two configs, creates the start delay with a
        /// 1.5 second default that calls OnLevelStart, sets up LevelTime, and fetches the player
        /// and edit start point.
        /// </summary>
        protected override void OnGameInited()
        {
            base.OnGameInited();
            _stageConfigData = DataConfigManager.GetInstance().GetConfigData<StageConfigData>("stage_data");
            _levelConfigData = DataConfigManager.GetInstance().GetConfigData<LevelConfigData>("level_data");

            //主角开始时延迟
            _startDelay = new TimerDelay(1.5f, OnLevelStart);

            //时间处理器
            LevelTime.Init();
            // The player and the edit start point are singletons from ObjectManager and are parked
            // here (stopped and out of view, or hidden) until a level shows them.
            InitPlayer();
            InitEditStartPoint();
        }

        /// <summary>
        /// 设置关卡点击播放后到开始的时间
        /// </summary>
        /// <param name="delayTime"></param>
        /// <param name="startNow"></param>
        public void SetLevelStartDelay(float delayTime, bool startNow = false)
        {
            // A negative delay is clamped to 0, so -2 becomes 0 and the level would start on the
            // next timer tick.
            var dTime = Mathf.Max(0, delayTime);
            // Stopping before Reset means any countdown in progress is dropped; the new delay only
            // runs when startNow is true or the next Start call comes.
            _startDelay.Stop();
            _startDelay.Reset(dTime, OnLevelStart);
            if (startNow)
            {
                _startDelay.Start();
            }
        }

        /// <summary>
        /// Reports the delay the countdown was last configured with, not the time left.
        /// </summary>
        public float GetLevelStartDelay()
        {
            return _startDelay.DelayTime;
        }

        /// <summary>
        /// 初始化主角
        /// </summary>
        private void InitPlayer()
        {
            // The player is stopped and moved out of view so it does not show until a level places
            // it.
            _mainPlayer = ObjectManager.GetInstance().GetPlayer();
            _mainPlayer.Stop();
            _mainPlayer.MoveOutView();
        }

        /// <summary>
        /// The start point marker stays hidden until SetEditPoint is called for an edit or play
        /// session.
        /// </summary>
        private void InitEditStartPoint()
        {
            _editStartPoint = ObjectManager.GetInstance().GetEditStartPoint();
            _editStartPoint.Visible = false;
        }

        #region 编辑关卡

        /// <summary>
        /// Handler for the start point's LocatedEvent: it writes the moved position into both the
        /// edit data and the stage data of the local level, so editing and playing share the same
        /// born point.
        /// </summary>
        private void UpdateBornObjectPosition(CoreObject coreObject)
        {
            // The stored point is the marker position minus half its size; for a position of (3,
            // 2) and a half size of (0.5, 0.5) it saves (2.5, 1.5).
            var startPoint = _editStartPoint.GetPosition() - _editStartPoint.GetHalfSize();

            // Each data object is updated only when the local handler has one loaded; a missing
            // one is skipped without error.
            if (GetLocalLevelHandler().GetLevelEditData() != null)
            {
                GetLocalLevelHandler().GetLevelEditData().EditBornPoint = startPoint;
            }

            if (GetLocalLevelHandler().GetLevelStageData() != null)
            {
                GetLocalLevelHandler().GetLevelStageData().BornPoint = startPoint;
            }
        }

        /// <summary>
        /// Shows the start point marker at the given point and keeps the level data in sync with
        /// later moves of it.
        /// </summary>
        private void SetEditPoint(Vector2 point)
        {
            //注册关卡起点移动事件：替换运行点，修改关卡属性
            _editStartPoint.LocatedEvent -= UpdateBornObjectPosition;
            // Removing the handler before adding it keeps exactly one subscription, even though
            // this runs at the start of every edit and play session.
            _editStartPoint.LocatedEvent += UpdateBornObjectPosition;
            _editStartPoint.Visible = true;
            _editStartPoint.MoveTo(point);
        }

        /// <summary>
        /// 编辑关卡
        /// </summary>
        public void EditLevel(string id)
        {
            // A null or empty id is ignored, and no loading prompt is shown.
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            // The loading prompt is hidden later by EditLevelLoadedComplete once the stage reports
            // it is ready.
            PromptRotation.Show();

            // Loading while the previous level's objects are still being deleted would mix old and
            // new objects, so the load is deferred until deletion ends.
            if (ObjectManager.GetInstance().IsAsyncDeleting)
            {
                _gameApplication.GetCoroutineExecutor().StartCoroutine(WaitForEditDeleteComplete(id));
            }
            else
            {
                DoEditLevel(id);
            }
        }

        /// <summary>
        /// Polls once per frame: each pass waits for the end of the frame, then either loads or
        /// starts a fresh coroutine for the next frame.
        /// </summary>
        public IEnumerator WaitForEditDeleteComplete(string id)
        {
            yield return new WaitForEndOfFrame();
            if (!ObjectManager.GetInstance().IsAsyncDeleting)
            {
                DoEditLevel(id);
            }
            else
            {
                _gameApplication.GetCoroutineExecutor().StartCoroutine(WaitForEditDeleteComplete(id));
            }
        }

        /// <summary>
        /// Loads a local level for editing without waiting; callers must make sure no async
        /// deletion is running, as EditLevel does.
        /// </summary>
        public void DoEditLevel(string id)
        {
            // The type and handler are set before LevelEditEvent fires, so listeners already see
            // the local level as current.
            CurrentLevelType = LevelType.Local;
            _currentLevelHandler = GetHandler<LocalLevelHandler>(LevelType.Local);
            LevelEditEvent?.Invoke();
            // The edit data is read right after LoadLevel, so the handler must have it ready by
            // the time LoadLevel returns.
            _currentLevelHandler.LoadLevel(id);

            //靶向关卡开始点
            var startPoint = ((LocalLevelHandler)_currentLevelHandler).GetLevelEditData().EditBornPoint;
            // Shows the start point marker at the saved edit position and keeps it in sync with
            // the level data.
            SetEditPoint(startPoint);

            //等哈编辑关卡数据都加载完毕之后中层通知上层初始化完毕
            GetModule<StageModule>().StageInitedEvent += EditLevelLoadedComplete;
        }

        /// <summary>
        /// Runs once per edit session: it unsubscribes itself first, so later stage inits do not
        /// repeat it.
        /// </summary>
        private void EditLevelLoadedComplete()
        {
            //等哈编辑关卡数据都加载完毕之后中层通知上层初始化完毕
            GetModule<StageModule>().StageInitedEvent -= EditLevelLoadedComplete;
            LevelEditInitedEvent?.Invoke();
            // Stores the loaded audio's waveform in the stage data and writes it to disk, then
            // hides the prompt that EditLevel showed.
            SaveAudioWaveData();
            //关闭加载等待状态
            PromptRotation.Hide();
        }

        /// <summary>
        /// Copies the waveform from AudioManager into the local stage data and saves it under the
        /// current level id; it needs a local level to be loaded.
        /// </summary>
        private void SaveAudioWaveData()
        {
            var stageData = GetLocalLevelHandler().GetLevelStageData();
            stageData.AudioWaveForm = AudioManager.GetInstance().GetAudioData();
            GetLocalLevelHandler().SaveLevelStageData(GetCurrentLevelId(), stageData);
        }

        /// <summary>
        /// 退出关卡
        /// </summary>
        public void QuitEditLevel()
        {
            //编辑退出
            LevelEditQuitEvent?.Invoke();
            _currentLevelHandler = null;
            CurrentTrick = null;
            ClearStage();
        }

        /// <summary>
        /// Besides clearing the stage, this stops any pending start countdown and resets
        /// IsLevelStarted, so a late timer cannot start a level that has been left.
        /// </summary>
        public void QuitLevel()
        {
            StopStartDelay();
            IsLevelStarted = false;

            LevelPlayQuitEvent?.Invoke();
            _currentLevelHandler = null;
            CurrentTrick = null;
            ClearStage();
        }

        /// <summary>
        /// The null check lets this run before OnGameInited has created the delay.
        /// </summary>
        private void StopStartDelay()
        {
            _startDelay?.Stop();
        }

        /// <summary>
        /// True starts a fresh LevelEditPlayTrick for the test run; false only raises the event and
        /// leaves CurrentTrick as it was.
        /// </summary>
        public void PlayEditLevel(bool startOrStop)
        {
            LevelEditPlayEvent?.Invoke(startOrStop);
            if (startOrStop)
            {
                CurrentTrick = new LevelEditPlayTrick();
                CurrentTrick.Start();
            }
        }

        /// <summary>
        /// Lets the play-test code signal that its in-game setup has finished.
        /// </summary>
        public void PlayEditLevelInited()
        {
            LevelEditPlayInitedEvent?.Invoke();
        }

        #endregion

        #region 开始关卡

        /// <summary>
        /// Entry point for play mode: the trick is stored at once, while the load waits for the
        /// prompt's callback and for any async deletion to end.
        /// </summary>
        public void PlayLevel(LevelType levelType, string id, LevelPlayTrickBase playTrick)
        {
            CurrentTrick = playTrick;
            PromptRotation.Show(() =>
            {
                if (ObjectManager.GetInstance().IsAsyncDeleting)
                {
                    _gameApplication.GetCoroutineExecutor()
                        .StartCoroutine(WaitForDeleteComplete(levelType, id, playTrick));
                }
                else
                {
                    DoLoadLevel(levelType, id, playTrick);
                }
            });
        }

        /// <summary>
        /// Same per-frame polling as WaitForEditDeleteComplete, but it ends in DoLoadLevel with the
        /// arguments passed through unchanged.
        /// </summary>
        private IEnumerator WaitForDeleteComplete(LevelType levelType, string id, LevelPlayTrickBase playTrick)
        {
            yield return new WaitForEndOfFrame();
            if (!ObjectManager.GetInstance().IsAsyncDeleting)
            {
                DoLoadLevel(levelType, id, playTrick);
            }
            else
            {
                _gameApplication.GetCoroutineExecutor()
                    .StartCoroutine(WaitForDeleteComplete(levelType, id, playTrick));
            }
        }

        /// <summary>
        /// Loads a level of any type for play and prepares the stage; the countdown to start is
        /// armed later by OnLevelLoaded.
        /// </summary>
        private void DoLoadLevel(LevelType levelType, string id, LevelPlayTrickBase playTrick)
        {
            // Returns null for an unregistered type, which would then fail at the first handler
            // call below.
            _currentLevelHandler = GetLevelHandlerByType(levelType);
            CurrentLevelType = levelType;
            LevelBeforePlayEvent?.Invoke(id);
            LevelPlayEvent?.Invoke();
            // The subscription comes before LoadLevel, so the loaded notice is caught even if the
            // handler raises it during LoadLevel.
            _currentLevelHandler.LevelLoadedEvent += OnLevelLoaded;
            _currentLevelHandler.LoadLevel(id);

            //设置出生点
            SetEditPoint(_currentLevelHandler.GetLevelStageData().BornPoint);
            SetEditPoint(_currentLevelHandler.GetLevelStageData().BornPoint);

            //调试模式 适配关卡长度
            SetColumnCount(_currentLevelHandler.GetLevelStageData().MaxRightColumn);

            //关卡跑道模式
            playTrick.Start();
        }

        /// <summary>
        /// Runs once per load, because it removes itself from the handler's event first.
        /// </summary>
        private void OnLevelLoaded()
        {
            _currentLevelHandler.LevelLoadedEvent -= OnLevelLoaded;
            PromptRotation.Hide();

            //关闭编辑的没有全关闭的真实音频
            AudioManager.GetInstance().StopMainUIAudio();
            // Listeners are told the level is ready before the countdown starts, so they can place
            // the player in time.
            LevelPlayInitedEvent?.Invoke();

            // Stopping first restarts the countdown from its full delay, even if one was already
            // running.
            StopStartDelay();
            _startDelay.Start();
        }

        /// <summary>
        /// 游戏内延时让玩家在起点读条之后开始跑起来
        /// </summary>
        private void OnLevelStart()
        {
            // Set when the start delay elapses; QuitLevel resets it to false.
            IsLevelStarted = true;
            LevelStartEvent?.Invoke();
        }

        /// <summary>
        /// Restarts the start countdown from its full delay and tells listeners to reset the level.
        /// </summary>
        public void ReplayLevel()
        {
            StopStartDelay();
            _startDelay.Start();
            LevelReplayEvent?.Invoke();
        }

        /// <summary>
        /// 复活关卡
        /// </summary>
        public bool ReviveLevel(int frame)
        {
            // Reviving at a frame needs the player to be dead and the revive module to allow it;
            // otherwise nothing changes and false is returned.
            if (!ObjectManager.GetInstance().GetPlayer().IsDead)
            {
                return false;
            }

            if (!GetModule<ReviveModule>().GetCanRevive())
            {
                return false;
            }

            // The level clock is moved back to the given checkpoint frame before listeners are
            // told, so they read the rewound time.
            LevelTime.ResetFrame(frame);

            LevelReviveEvent?.Invoke(frame);

            LevelAfterReviveEvent?.Invoke();
            return true;
        }

        /// <summary>
        /// Restarts from frame 0 with no checks; listeners get -1 instead of a frame number, which
        /// sets this apart from a checkpoint revive.
        /// </summary>
        public bool ReviveLevel()
        {
            LevelTime.ResetFrame(0);

            LevelReviveEvent?.Invoke(-1);

            LevelAfterReviveEvent?.Invoke();
            return true;
        }

        /// <summary>
        /// Resumes at once, but only in the GamePlay state, only after a pause, and not while a
        /// delayed resume is pending.
        /// </summary>
        public void ResumeLevel()
        {
            if (GameManager.GetInstance().GetCurrentState() != GameStateDefine.GamePlay)
            {
                return;
            }

            if (_isWaitingForResume)
            {
                return;
            }

            if (!_isLevelPause)
            {
                return;
            }

            // A pending delayed resume clears the flag itself in its callback before it calls
            // this.
            _isWaitingForResume = false;

            _isLevelPause = false;
            // Restores normal time, which PauseLevel had set to zero.
            Time.timeScale = 1f;
            AudioManager.GetInstance().Replay();
            LevelResumeEvent?.Invoke();
        }

        /// <summary>
        /// Delayed resume: it arms a one-off timer and does nothing if the level is not paused or a
        /// timer is already pending.
        /// </summary>
        public void ResumeLevel(float time)
        {
            if (_isWaitingForResume)
            {
                return;
            }

            if (!_isLevelPause)
            {
                return;
            }

            _isWaitingForResume = true;
            // The flag is cleared before ResumeLevel is called, otherwise ResumeLevel's own
            // pending check would make the call return without resuming.
            var pauseTime = new TimerDelay(time, () =>
            {
                _isWaitingForResume = false;
                ResumeLevel();
            }, true);
            pauseTime.Start();
        }

        /// <summary>
        /// Pauses only in the GamePlay state and only once; a second call while paused returns
        /// early.
        /// </summary>
        public void PauseLevel()
        {
            if (GameManager.GetInstance().GetCurrentState() != GameStateDefine.GamePlay)
            {
                return;
            }


            if (_isLevelPause)
            {
                return;
            }

            // Setting the time scale to zero freezes scaled time and physics, and the audio is
            // paused separately.
            Time.timeScale = 0;
            _isLevelPause = true;
            AudioManager.GetInstance().Pause();
            LevelPauseEvent?.Invoke();
        }

        #endregion

        #region 清理世界

        /// <summary>
        /// Shared teardown for both quit paths: it hides the start point and starts deleting the
        /// edit objects asynchronously.
        /// </summary>
        private void ClearStage()
        {
            _editStartPoint.Visible = false;

            AudioManager.GetInstance().ClearBlockEffect();
            // Deletion is async, so the load entry points check IsAsyncDeleting and wait before
            // building the next level.
            ObjectManager.GetInstance().DestroyEditObjectAsync();
        }

        #endregion

        #region 背景图

        /// <summary>
        /// 创建背景
        /// </summary>
        /// <param name="id"></param>
        public void CreateBackground(int id, BackgroundInfo info = null)
        {
            // Builds the background only; unlike ChangeBackground it writes nothing to the level
            // data and records no edit action.
            SetBackground(id, info);
        }

        /// <summary>
        /// Editor-side change: it returns early when nothing differs, else saves the new background
        /// to the level and records the change as an edit action.
        /// </summary>
        public void ChangeBackground(int id, BackgroundInfo info = null)
        {
            // Needs a current handler with stage data loaded.
            var level = GetLevelHandler().GetLevelStageData();

            // A custom background is compared by value with the stored info; a built-in one (info
            // null) is compared only by source id.
            if (info != null)
            {
                if (info.Equals(level.BackgroundInfo))
                {
                    return;
                }
            }
            else if (level.BackgroundSrcId == id)
            {
                // For example, choosing built-in background 3 again when BackgroundSrcId is
                // already 3 does nothing.
                return;
            }

            SetAndSaveBackground(id, info);

            // Recorded after the data is saved, so the edit history sees the final state.
            EditAction.ChangeBackground(id);
        }

        /// <summary>
        /// 背景 读取关卡配置 后置背景的存储
        /// </summary>
        private void SetBackground(int id, BackgroundInfo info = null)
        {
            // The container is kept in a field so the build callback can reach it and unsubscribe.
            _backgroundContainer = _gameApplication.AppStage.GetContainer<ForeBackgroundContainer>();
            // The handler unsubscribes itself in OnBackgroundContentCreated, so each build adds
            // exactly one one-off subscription.
            _backgroundContainer.BackgroundBuildEvent += OnBackgroundContentCreated;
            _backgroundContainer.BuildBackground(id, info);
        }

        /// <summary>
        /// Writes the id and info into the stage data, syncs the custom image files with the level
        /// folder, then builds the background.
        /// </summary>
        private void SetAndSaveBackground(int id, BackgroundInfo info = null)
        {
            LevelStageData levelStageData = GetLevelHandler().GetLevelStageData();
            // The old info is kept so its images can be removed if the level switches back to a
            // built-in background.
            BackgroundInfo oldInfo = levelStageData.BackgroundInfo;
            levelStageData.BackgroundSrcId = id;
            levelStageData.BackgroundInfo = info;

            // When both old and new info are null, the background is built-in on both sides and no
            // files are touched.
            if (oldInfo != null || info != null)
            {
                // The handler is created with an empty string argument rather than a level id; it
                // is used only for the image saving and deleting below.
                LevelSourceHandler sourceHandler = new LevelSourceHandler("");
                // Going from a custom to a built-in background deletes each old image; switching
                // between custom backgrounds does not delete the old images.
                if (info == null) //删除之前的
                {
                    foreach (var item in oldInfo.ImageName)
                    {
                        sourceHandler.DeleteImage("background/" + item);
                    }
                }
                else //同时保存
                {
                    foreach (var item in info.ImageName)
                    {
                        // Each image is read from the user's image store and copied into the
                        // level; a name with no stored image is skipped.
                        var imageData = Script.Manager.Storage.LocalStorageManager.GetInstance().GetUserImage("background/" + item);
                        if (imageData != null)
                        {
                            sourceHandler.SaveImage(imageData, "background/" + item);
                        }
                    }
                }
            }


            // The background is rebuilt after the data change, whether or not any files moved.
            SetBackground(id, info);
        }


        /// <summary>
        /// Runs once per build: it removes itself from the build event, then applies the
        /// background's initial color before raising BackgroundChangedEvent.
        /// </summary>
        private void OnBackgroundContentCreated()
        {
            _backgroundContainer.BackgroundBuildEvent -= OnBackgroundContentCreated;
            //处理背景色
            BackgroundColorTo(_backgroundContainer.GetBackground().GetBackgroundInitColor());
            BackgroundChangedEvent?.Invoke();
        }

        #endregion

        /// <summary>
        /// Creates a new local level with the default music; a null or empty name is ignored, and
        /// creation waits for any async deletion to end.
        /// </summary>
        public void CreateLevel(string levelName, LevelMode mode = LevelMode.Parkour)
        {
            // No loading prompt is shown for a rejected name.
            if (string.IsNullOrEmpty(levelName))
            {
                return;
            }

            PromptRotation.Show();

            // The same wait-for-deletion check as EditLevel and PlayLevel.
            if (ObjectManager.GetInstance().IsAsyncDeleting)
            {
                _gameApplication.GetCoroutineExecutor()
                    .StartCoroutine(WaitForCreateDeleteComplete(levelName, mode));
            }
            else
            {
                DoCreateLevel(levelName, mode, null);
            }
        }

        /// <summary>
        /// Same as the other overload, but the new level uses the given audio, which also marks it
        /// as created by music.
        /// </summary>
        public void CreateLevel(string levelName, AudioSavedInfo infoData, LevelMode mode = LevelMode.Parkour)
        {
            if (string.IsNullOrEmpty(levelName))
            {
                return;
            }

            PromptRotation.Show();


            if (ObjectManager.GetInstance().IsAsyncDeleting)
            {
                _gameApplication.GetCoroutineExecutor()
                    .StartCoroutine(WaitForCreateDeleteComplete(levelName, mode, infoData));
            }
            else
            {
                DoCreateLevel(levelName, mode, infoData);
            }
        }

        /// <summary>
        /// Polls each frame, like the other wait coroutines, and keeps the audio info across
        /// restarts.
        /// </summary>
        private IEnumerator WaitForCreateDeleteComplete(string levelName,
            LevelMode mode = LevelMode.Parkour, AudioSavedInfo audioSavedInfo = null)
        {
            yield return new WaitForEndOfFrame();
            if (!ObjectManager.GetInstance().IsAsyncDeleting)
            {
                DoCreateLevel(levelName, mode, audioSavedInfo);
            }
            else
            {
                _gameApplication.GetCoroutineExecutor()
                    .StartCoroutine(WaitForCreateDeleteComplete(levelName, mode, audioSavedInfo));
            }
        }

        /// <summary>
        /// Builds, saves, then opens the new level in the editor.
        /// </summary>
        private void DoCreateLevel(string levelName, LevelMode mode, AudioSavedInfo audioSavedInfo)
        {
            // The local handler must be current before InitNewLevelData, which checks for it and
            // writes the new level into it.
            _currentLevelHandler = GetLevelHandlerByType(LevelType.Local);
            InitNewLevelData(levelName, mode, audioSavedInfo);
            //保存关卡文件
            GetLocalLevelHandler().Save();
            // EditLevel shows the prompt again and may itself wait for deletion; the level id
            // comes from the handler after CreateLevel.
            EditLevel(GetLevelHandler().LevelId);
            // No audio means an empty level; given audio means a level made from music.
            LevelCreatedEvent?.Invoke(audioSavedInfo == null ? LevelCreateType.Empty : LevelCreateType.ByMusic);
        }

        /// <summary>
        /// 创建新关卡数据
        /// </summary>
        private void InitNewLevelData(string levelName, LevelMode mode = LevelMode.Parkour,
            AudioSavedInfo audioSavedInfo = null)
        {
            // Only a local handler can create levels; otherwise nothing is written.
            var levelHandler = GetLevelHandler();
            // The pattern match both checks the type and gives the typed handler used below.
            if (!(levelHandler is LocalLevelHandler handler))
            {
                return;
            }

            // The id comes from IDGenerator, and the creation time and version are stamped now.
            LevelInfo levelInfo = new LevelInfo
            {
                Id = IDGenerator.GetId().ToString(),
                Name = levelName,
                Mode = mode,
                CreateTime = TimeUtil.GetTimeStamp(),
                Version = GameVersion.LocalVersion.ToString(),
            };
            // With no audio given, the default music's md5 and name from the level config are
            // written into the info's own audio data object.
            if (audioSavedInfo == null)
            {
                var audioFileInfo = levelInfo.AudioSavedInfoData;
                audioFileInfo.Md5 = _levelConfigData.DefaultEditMusicMd5;
                audioFileInfo.Name = _levelConfigData.DefaultEditMusicName;
            }
            else
            {
                levelInfo.AudioSavedInfoData = audioSavedInfo;
            }

            // The info is registered first, so the saves below can find the level by id.
            handler.CreateLevel(levelInfo);

            // A random built-in background, no custom background, the default ground, and a born
            // point at column 0 on the configured ground row.
            LevelStageData levelStageData = new LevelStageData
            {
                BackgroundSrcId = DataConfigManager.GetInstance().GetBackgroundUIData().GetRandom(),
                BackgroundInfo = null,
                BornPoint = new Vector2(0, _stageConfigData.GroundLineRow),
                GroundSrcId = _levelConfigData.DefaultGroundSrcId,
                SkyBoxSrcId = "",
            };
            // Each data part (stage, edit, player) is saved separately under the same level id.
            handler.SaveLevelStageData(levelInfo.Id, levelStageData);

            // The edit born point starts at the same place as the play born point, (0,
            // GroundLineRow).
            LevelEditData editData = new LevelEditData
            {
                EditBornPoint = new Vector2(0, _stageConfigData.GroundLineRow),
                LastEditTime = TimeUtil.GetTimeStamp()
            };
            handler.SaveLevelEditData(levelInfo.Id, editData);

            // Player physics come from the defaults for LevelMode.None, whatever mode the new
            // level has; only the y part of gravity is stored.
            var defaultPhySettings = DataConfigManager.GetInstance().GetDefaultPlayerData(LevelMode.None);
            LevelPlayerData levelPlayerData = new LevelPlayerData()
            {
                Gravity = defaultPhySettings.gravity.y,
                JumpHeight = defaultPhySettings.jumpHeight,
                SpeedLevel = defaultPhySettings.DefaultSpeedLevel,
                SpeedUpRate = defaultPhySettings.speedUpRate,
            };
            handler.SaveLevelPlayerData(levelInfo.Id, levelPlayerData);
        }

        /// <summary>
        /// 复制关卡
        /// </summary>
        /// <param name="originalId"></param>
        /// <param name="newName"></param>
        public void CopyLocalLevel(string originalId, string newName = "")
        {
            // A missing source folder ends the copy at once, and LevelCopyComplete gets an empty
            // new id to report the failure.
            var oldPath = GetLocalLevelHandler().GetLevelDirectoryPath(originalId);
            if (!Directory.Exists(oldPath))
            {
                LevelCopyComplete?.Invoke(originalId, "");
                return;
            }


            // A new id is drawn until its folder does not exist, pausing 100 ms between tries so
            // the next id can differ.
            var newId = IDGenerator.GetId().ToString();
            var newPath = GetLocalLevelHandler().GetLevelDirectoryPath(newId);
            while (Directory.Exists(newPath))
            {
                Thread.Sleep(100);
                newId = IDGenerator.GetId().ToString();
                newPath = GetLocalLevelHandler().GetLevelDirectoryPath(newId);
            }

            // The old and new paths are passed as one tuple, because a parameterized thread start
            // takes a single object.
            UTuple<string, string> dirAndNewPath = new UTuple<string, string>(oldPath, newPath);
            // The copy runs on a worker thread; it only sets the completion flag, and all level
            // data work stays in the coroutine.
            Thread thread = new Thread(obj =>
            {
                var path = obj as UTuple<string, string>;
                SystemUtil.CopyDirectory(path.Item1, path.Item2);
                _isCopyLevelComplete = true;
            });
            // The flag is cleared before the thread starts, so the poller cannot see a stale true
            // from an earlier copy.
            _isCopyLevelComplete = false;
            // The poller starts first; its first check happens after a fixed update, by which time
            // the thread has been started on the next line.
            _gameApplication.GetCoroutineExecutor().StartCoroutine(CheckCopyComplete(originalId, newId, newName));
            thread.Start(dirAndNewPath);
        }


        /// <summary>
        /// Polls once per fixed update; each pass either finishes the copy or starts a new
        /// coroutine for the next step.
        /// </summary>
        private IEnumerator CheckCopyComplete(string originalId, string newId, string newName)
        {
            yield return new WaitForFixedUpdate();
            if (_isCopyLevelComplete)
            {
                // A name that is all whitespace becomes empty and keeps the original name.
                newName = newName.Trim();
                // The JSON round trip makes a separate LevelInfo object, so changing its id and
                // name below leaves the source level's cached info unchanged.
                var levelInfo = JsonConvert.DeserializeObject<LevelInfo>(
                    JsonConvert.SerializeObject(GetLocalLevelHandler().GetLevelInfo(originalId)));
                levelInfo.Id = newId;

                levelInfo.CreateTime = TimeUtil.GetTimeStamp();
                if (!string.IsNullOrEmpty(newName))
                {
                    levelInfo.Name = newName;
                }

                // The copy is not linked to any remote level.
                levelInfo.RemoteId = "";
                var editData = GetLocalLevelHandler().GetLevelEditData(newId);
                // The copied edit data is read from the new folder, and the copy is marked as not
                // uploadable.
                editData.CanBeUpload = false;
                GetLocalLevelHandler().SaveLevelInfo(levelInfo);
                GetLocalLevelHandler().SaveLevelEditData(newId, editData);
                LevelCopyComplete?.Invoke(originalId, newId);
            }
            else
            {
                _gameApplication.GetCoroutineExecutor().StartCoroutine(CheckCopyComplete(originalId, newId, newName));
            }
        }

        /// <summary>
        /// Written by the copy worker thread and read by the CheckCopyComplete coroutine.
        /// </summary>
        private bool _isCopyLevelComplete;

        /// <summary>
        /// LevelMode.None means keep the current mode; any other value is set on the cached info
        /// before the rename saves.
        /// </summary>
        public void RenameLevel(string id, string newName, LevelMode levelMode = LevelMode.None)
        {
            var levelHandler = GetLocalLevelHandler();
            if (levelMode != LevelMode.None)
            {
                levelHandler.GetLevelInfo(id).Mode = levelMode;
            }

            levelHandler.Rename(id, newName);
            LevelRenameEvent?.Invoke();
        }

        /// <summary>
        /// The delete event fires after the local handler has removed the level.
        /// </summary>
        public void DeleteLocalLevel(string id)
        {
            GetHandler<LocalLevelHandler>(LevelType.Local).DeleteLevel(id);
            LevelDeleteEvent?.Invoke(id);
        }

        /// <summary>
        /// Deletes only through the remote handler; no event is raised.
        /// </summary>
        public void DeleteRemoteLevel(string id)
        {
            GetHandler<RemoteLevelHandler>(LevelType.Remote).DeleteLevel(id);
        }

        /// <summary>
        /// A null info is ignored.
        /// </summary>
        public void SaveInfo(LevelInfo levelInfo)
        {
            if (levelInfo == null)
            {
                return;
            }

            var handler = GetLocalLevelHandler();
            // Before saving, Length is refreshed from the stage data's MaxRightColumn, so the
            // saved info matches the level's width.
            levelInfo.Length = handler.GetLevelStageData(levelInfo.Id).MaxRightColumn;
            handler.SaveLevelInfo(levelInfo);
        }

        /// <summary>
        /// The steps run in a set order: notify, drop the selection, refresh the info counts,
        /// collect objects into the stage data, copy skin files, write to disk, record the save in
        /// the edit history, then mark the level as not uploadable.
        /// </summary>
        public void SaveLevel()
        {
            LevelBeforeSaveEvent?.Invoke();
            //清除所有选中
            EditAction.ClearSelect();
            // Reward and checkpoint counts are taken from the modules before saving, so the info
            // matches the objects being saved.
            UpdateLevelInfo();
            // Works on the same stage data object the handler saves next, so the objects collected
            // here are what Save writes.
            CreateLevelData(GetLocalLevelHandler().GetLevelStageData());
            // Skin files are copied before Save.
            HandleLevelResource();
            //保存关卡文件
            GetLocalLevelHandler().Save();
            // Recorded after the file is written, as the edit history expects.
            EditAction.SaveLevel(); //在关卡保存后保存操作；

            // Any save breaks the link to an uploaded copy: it clears RemoteId and turns off
            // CanBeUpload.
            LevelCanBeUpload(false); //操作后不可以上传
            LevelSaveEvent?.Invoke();
        }

        /// <summary>
        /// Changes only the cached info; SaveLevel writes it to disk later.
        /// </summary>
        private void UpdateLevelInfo()
        {
            var info = GetLocalLevelHandler().GetLevelInfo();
            info.SpecialRewardCount = _gameManager.GetModule<RewardModule>().GetTotalSpecialRewardCount();
            info.RewardCount = _gameManager.GetModule<RewardModule>().GetTotalRewardCount();
            info.ReviveCheckPointCount = _gameManager.GetModule<ReviveModule>().GetLocalReviveCheckPointCount();
            info.Version = GameVersion.LocalVersion.ToString();
        }

        /// <summary>
        /// Replaces the stage data's object list with one entry per current edit object, holding
        /// its source id and serialized data string.
        /// </summary>
        private void CreateLevelData(LevelStageData stageData)
        {
            var objectList = ObjectManager.GetInstance().GetEditObjects();
            var saveList = new List<ObjectSaveData>();
            foreach (var item in objectList)
            {
                saveList.Add(new ObjectSaveData()
                {
                    SrcId = item.GetSrcId(),
                    ObjectData = item.GetDataString()
                });
            }

            var stage = _gameApplication.AppStage;
            stageData.ObjectDataList = saveList;
            // The audio processor list and tap offset are read from the stage gizmo and saved with
            // the objects.
            stageData.AudioProcesserList = stage.GetGizmos<StageAudioProcessorGizmos>().GetProcessList();
            stageData.AudioTapOffset = stage.GetGizmos<StageAudioProcessorGizmos>().GetTapOffset();
        }

        /// <summary>
        /// 后置检查，相关tips判断
        /// </summary>
        private void HandleLevelResource()
        {
            // The custom image folder is deleted and rebuilt on every save, so skins no longer
            // used by any object drop out.
            string tmpDirPath = new LevelSourceHandler("").GetImageDirectoryPath("custom");
            if (Directory.Exists(tmpDirPath))
            {
                Directory.Delete(tmpDirPath, true);
            }

            // Only edit objects that implement ICustomSkinBlock bring files with them.
            List<ICustomSkinBlock> skinBlocks = new List<ICustomSkinBlock>();
            foreach (var editObject in ObjectManager.GetInstance().GetEditObjects())
            {
                //修改了自定义物体，直接覆盖资源
                if (editObject is ICustomSkinBlock skinBlock)
                {
                    skinBlocks.Add(skinBlock);
                }
            }

            // With no skinned objects the folder stays deleted.
            if (skinBlocks.Count == 0)
            {
                return;
            }

            Directory.CreateDirectory(tmpDirPath);
            // Tracks the source paths already copied; File.Copy without overwrite throws when the
            // target exists, so two blocks sharing a skin must copy it once.
            var dirPathList = new List<string>();

            foreach (var iSkinBlock in skinBlocks)
            {
                // Each skin is stored as "<full skin name>.ult" under "custom" in both the user
                // image store and the level folder.
                var ultPath = Path.Combine("custom", iSkinBlock.GetSkinFullName() + ".ult");
                var tarPath = LocalStorageManager.GetInstance().GetUserImagePath(ultPath);
                // A skin whose file is missing from the user store is skipped.
                if (File.Exists(tarPath) && !dirPathList.Contains(tarPath))
                {
                    File.Copy(tarPath, Path.Combine(tmpDirPath, iSkinBlock.GetSkinFullName() + ".ult"));
                    dirPathList.Add(tarPath);
                }
            }
        }

        /// <summary>
        /// Ending the level stops any pending start countdown, so OnLevelStart cannot fire after a
        /// pass.
        /// </summary>
        public void PassLevel(LevelPassInfo info)
        {
            StopStartDelay();
            LevelPassEvent?.Invoke(info);
        }

        /// <summary>
        /// Same as PassLevel: the countdown is stopped before listeners hear of the failure.
        /// </summary>
        public void FailLevel(LevelFailInfo info)
        {
            StopStartDelay();
            LevelFailEvent?.Invoke(info);
        }

        /// <summary>
        /// These three getters return null when no level is current.
        /// </summary>
        public LevelInfo GetCurrentLevelInfo()
        {
            return GetLevelHandler()?.GetLevelInfo();
        }

        public LevelStageData GetCurrentLevelStageData()
        {
            return GetLevelHandler()?.GetLevelStageData();
        }

        public LevelPlayerData GetCurrentLevelPlayerData()
        {
            return GetLevelHandler()?.GetLevelPlayerData();
        }

        /// <summary>
        /// The speed is the entry in the default speed list at the level's SpeedLevel; for example
        /// a list of [4, 6, 8] and level 1 gives 6, and a level outside the list fails the lookup.
        /// </summary>
        public float GetCurrentLevelPlayerSpeed()
        {
            var settings = DataConfigManager.GetInstance().GetDefaultPlayerData(LevelMode.None);
            var level = GetCurrentLevelPlayerData().SpeedLevel;
            return settings.speedList[level];
        }

        /// <summary>
        /// Looks up the mode of any level by type and id, not only the current one.
        /// </summary>
        public LevelMode GetLevelMode(LevelType levelType, string id)
        {
            return GetLevelHandlerByType(levelType).GetLevelInfo(id).Mode;
        }

        public LevelMode GetLevelMode(string id)
        {
            return GetLevelHandlerByType(CurrentLevelType).GetLevelInfo(id).Mode;
        }

        /// <summary>
        /// Returns LevelMode.None when there is no current handler or it has no info loaded.
        /// </summary>
        public LevelMode GetLevelMode()
        {
            if (GetLevelHandler() != null && GetLevelHandler().GetLevelInfo() != null)
            {
                return GetLevelHandler().GetLevelInfo().Mode;
            }

            return LevelMode.None;
        }

        public List<string> GetLevelFileList()
        {
            return GetLocalLevelHandler().GetLevelFileList();
        }

        public Dictionary<string, LevelInfo> GetAllLevelInfo()
        {
            return GetLocalLevelHandler().GetAllLevelInfo();
        }

        /// <summary>
        /// Falls back to (0, 0) when the current handler is not local or there is none.
        /// </summary>
        private Vector2 GetEditBornPoint()
        {
            return (_currentLevelHandler as LocalLevelHandler)?.GetLevelEditData().EditBornPoint ?? Vector2.zero;
        }

        /// <summary>
        /// Reads the stage data, so a current handler is required.
        /// </summary>
        private Vector2 GetPlayBornPoint()
        {
            return _currentLevelHandler.GetLevelStageData().BornPoint;
        }

        #region 运行配置

        /// <summary>
        /// These setters change the cached player data of the current level; nothing is written to
        /// disk here.
        /// </summary>
        public void SetCurrentSpeedLevel(int level)
        {
            GetLevelHandler().GetLevelPlayerData().SpeedLevel = level;
        }

        public void SetCurrentGravity(float g)
        {
            GetLevelHandler().GetLevelPlayerData().Gravity = g;
        }

        public void SetCurrentJumpSpeed(float j)
        {
            GetLevelHandler().GetLevelPlayerData().JumpHeight = j;
        }

        #endregion

        /// <summary>
        /// Any state other than GamePlay counts as editing, so the edit born point is used there.
        /// </summary>
        public Vector2 GetBornPoint()
        {
            if (_gameManager.GetCurrentState() != GameStateDefine.GamePlay)
            {
                return GetEditBornPoint();
            }

            return GetPlayBornPoint();
        }

        /// <summary>
        /// The column value only acts as a trigger: when it is above the stored MaxRightColumn, or
        /// forceSet is true, the right edge is recomputed from the objects, not set to column.
        /// </summary>
        public void SetColumnCount(int column, bool forceSet = false)
        {
            // For example, with MaxRightColumn 20 a call with 15 does nothing, while a call with
            // 25 recomputes the edge from the objects.
            if (column <= GetLevelHandler().GetLevelStageData().MaxRightColumn && !forceSet)
            {
                return;
            }

            CaculateRightMaxEdge();
            UpdateRightMaxColumn();
        }

        /// <summary>
        /// The stage shows ExtendCount extra columns beyond the rightmost used one, so 30 used
        /// columns and an ExtendCount of 10 give 40.
        /// </summary>
        private void UpdateRightMaxColumn()
        {
            _gameApplication.AppStage.SetColumnCount(GetLevelHandler().GetLevelStageData().MaxRightColumn +
                                                     _stageConfigData.ExtendCount);
        }

        /// <summary>
        /// Finds the edit object whose view rect reaches furthest right and stores its grid column
        /// as both MaxRightColumn and the info's Length.
        /// </summary>
        public void CaculateRightMaxEdge()
        {
            CoreObject maxRightColumnObject = null;
            // Starting at 0 means only objects whose right edge lies past x = 0 count.
            var maxRightColumn = 0f;
            foreach (var obj in ObjectManager.GetInstance().GetEditObjects())
            {
                // A strict comparison keeps the first object found when two share the same right
                // edge.
                if (obj.GetViewRect().xMax > maxRightColumn)
                {
                    maxRightColumnObject = obj;
                    maxRightColumn = obj.GetViewRect().xMax;
                }
            }

            if (maxRightColumnObject == null)
            {
                // With no object past x = 0, the level gets a width of 5 columns and Length is
                // left unchanged.
                GetLevelHandler().GetLevelStageData().MaxRightColumn = 5;
                return;
            }

            //world
            var rawPosition = _gameApplication.AppStage
                .GetGridPositionAtPosition(maxRightColumnObject.GetViewRect().max);
            // The rect's top-right corner is turned into a grid position, and its x is cut to an
            // int column.
            GetLevelHandler().GetLevelStageData().MaxRightColumn = (int)rawPosition.x;
            GetLevelHandler().GetLevelInfo().Length = GetLevelHandler().GetLevelStageData().MaxRightColumn;
        }

        #region 上传 存储（关卡信息 关卡文件 资源文件 音乐文件）

        /// <summary>
        /// Validates the level and, if allowed, sends it with its thumbnail and metadata as one
        /// upload; the handlers passed in are attached to the request.
        /// </summary>
        public void UploadLevel(LevelInfo levelInfo,
            string labels = "", System.Action<float> progressHandler = null, System.Action<byte[]> completeHandler = null,
            System.Action<string> errorHandler = null)
        {
            // The bytes are read once and used for both validation and the upload, so both see the
            // same data.
            var levelBytes = GetLocalLevelHandler().GetLevelBytes(levelInfo.Id);

            //验证
            var uploadValidator = new LevelUploadValidator(levelInfo, levelBytes);

            // The result is always raised through LevelValidateEvent, and a result that does not
            // allow upload stops the upload there.
            uploadValidator.Validate(levelValidateResult =>
            {
                LevelValidateEvent?.Invoke(levelValidateResult);
                if (!levelValidateResult.CanUpload)
                {
                    return;
                }

                //上传需要的 Extra信息
                var levelExtraInfoData = new LevelExtraInfo()
                {
                    RewardCount = levelInfo.RewardCount,
                    SpecialRewardCount = levelInfo.SpecialRewardCount,
                };
                // Reward counts travel as a JSON string in the "gameStr" field.
                var extraInfo = JsonConvert.SerializeObject(levelExtraInfoData);

                // The base fields come from GetLevelRecordFields, then the extra info and labels
                // are added.
                var fieldDictionary = GetLevelRecordFields(levelInfo);
                fieldDictionary.Add("gameStr", extraInfo.Trim());
                fieldDictionary.Add("labelStr", labels);


                // The level file is named after the trimmed level name, and the large thumbnail is
                // read from the local level's images.
                Dictionary<string, UTuple<string, byte[]>> fileDictionary =
                    new Dictionary<string, UTuple<string, byte[]>>()
                    {
                        {
                            "file_game_asset",
                            new UTuple<string, byte[]>(levelInfo.Name.Trim(), levelBytes)
                        },
                        {
                            "file_game_image_l",
                            new UTuple<string, byte[]>("level_thumb_l",
                                new LevelSourceHandler(LevelType.Local, levelInfo.Id).GetImage("level_thumb_l"))
                        }
                    };


                var uploadRequest = NetManager.GetInstance().SendUploadRequest(
                    "game/addEditGame", fileDictionary,
                    fieldDictionary);

                // A null request means no upload started, so no handlers are attached.
                if (uploadRequest == null)
                {
                    return;
                }

                //绑定进度处理器
                if (progressHandler != null)
                {
                    uploadRequest.UploadProgressEvent += progressHandler;
                }


                //绑定完成处理器
                if (completeHandler != null)
                {
                    uploadRequest.UploadCompleteEvent += completeHandler;
                    uploadRequest.UploadCompleteEvent += OnLevelUpLoadComplete;
                }

                //绑定错误处理器
                if (errorHandler != null)
                {
                    uploadRequest.UploadErrorEvent += errorHandler;
                }
            });
        }

        /// <summary>
        /// Builds the text fields sent with an upload; the level's Length in columns goes out as
        /// "continueTime" and the mode as its integer value.
        /// </summary>
        private Dictionary<string, string> GetLevelRecordFields(LevelInfo levelInfo)
        {
            var fieldDictionary = new Dictionary<string, string>
            {
                { "continueTime", levelInfo.Length.ToString() },
                { "gameName", levelInfo.Name.Trim() },
                { "description",  levelInfo.Desc.Trim() },
                { "musicName", levelInfo.AudioSavedInfoData.GetNameWithoutExtension().Trim() },
                { "resStr", levelInfo.AudioSavedInfoData.AudioResourceId.ToString().Trim() },
                { "levelmode", ((int)levelInfo.Mode).ToString() }
            };
            return fieldDictionary;
        }

        /// <summary>
        /// Parses the server reply as JSON; a nonzero errCode ends here, and a zero one passes the
        /// returned gameId to LevelUploadSuccessEvent.
        /// </summary>
        private void OnLevelUpLoadComplete(byte[] data)
        {
            // The bytes are decoded with the platform default encoding.
            var jsonObject =
                JsonConvert.DeserializeObject(System.Text.Encoding.Default.GetString(data)) as Newtonsoft.Json.Linq.JToken;
            if (int.Parse(jsonObject["errCode"].ToString()) != 0)
            {
                return;
            }

            var gameId = jsonObject["gameId"].ToString();
            LevelUploadSuccessEvent?.Invoke(gameId);
        }

        /// <summary>
        /// Uploads the level's audio file with its name, md5 and duration; the optional handlers
        /// are attached to the returned request.
        /// </summary>
        public void UploadMusic(LevelInfo levelInfo,
            System.Action<float> progressHandler = null, System.Action<byte[]> completeHandler = null,
            System.Action<string> errorHandler = null)
        {
            //音频bytes 玩家上传音频的时候不会新建一份音频装载，所以如果玩家上传文件到服务器后更改了音频后应该提示或者阻止操作
            var musicBytes = AudioManager.GetInstance()
                .GetAudioBytes(levelInfo.AudioSavedInfoData.GetMd5FullName(),
                    levelInfo.AudioSavedInfoData.AudioFileType);
            // The md5 is sent in the "version" field.
            Dictionary<string, string> fieldDictionary = new Dictionary<string, string>
            {
                { "resourceName", levelInfo.AudioSavedInfoData.Name },
                { "version", levelInfo.AudioSavedInfoData.Md5 },
                { "duration", levelInfo.AudioSavedInfoData.Length.ToString() },
            };

            Dictionary<string, UTuple<string, byte[]>> filedDictionary =
                new Dictionary<string, UTuple<string, byte[]>>
                {
                    {
                        "file_game_asset",
                        new UTuple<string, byte[]>(levelInfo.AudioSavedInfoData.Name, musicBytes)
                    }
                };

            var uploadRequest = NetManager.GetInstance().SendUploadRequest(
                "res/addEditMusic", filedDictionary, fieldDictionary);


            //绑定进度处理器
            if (progressHandler != null)
            {
                uploadRequest.UploadProgressEvent += progressHandler;
            }

            //绑定完成处理器
            if (completeHandler != null)
            {
                uploadRequest.UploadCompleteEvent += completeHandler;
            }

            //绑定错误处理器
            if (errorHandler != null)
            {
                uploadRequest.UploadErrorEvent += errorHandler;
            }
        }

        /// <summary>
        /// These two let the download code announce its result through the manager's events.
        /// </summary>
        public void DownloadRemoteLevelComplete(string id)
        {
            DownloadRemoteLevelSuccessEvent?.Invoke(id);
        }

        public void DownloadRemoteLevelFailed(string id)
        {
            DownloadRemoteLevelFailedEvent?.Invoke(id);
        }

        /// <summary>
        /// A null info is ignored.
        /// </summary>
        public void SaveMusic(AudioSavedInfo audioFileInfo)
        {
            if (audioFileInfo == null)
            {
                return;
            }

            // The whole audio info is replaced, and SaveInfo also refreshes Length before writing.
            var info = GetLevelHandler().GetLevelInfo();
            info.AudioSavedInfoData = audioFileInfo;
            SaveInfo(info);
            // The waveform is saved again so the stage data matches the new audio; this needs a
            // local level to be current.
            SaveAudioWaveData();
            LevelAudioSavedEvent?.Invoke();
        }

        #endregion

        /// <summary>
        /// The camera starts to move at the born point's x plus the configured offset; a born x of
        /// 2 and an offset of 3 give 5.
        /// </summary>
        public float GetCameraMoveLine()
        {
            return GetBornPoint().x + _stageConfigData.TriggerCameraMoveOffset;
        }

        /// <summary>
        /// 工具调用音乐截取方法，文件paramater>0则保存一份新的音频到user路径下不影响原本的音频文件路径
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="audioFileInfo"></param>
        public void SetMusicTime(float startTime, float endTime, AudioSavedInfo audioFileInfo = null)
        {
            // Both times are written into the current info's audio data first.
            GetLevelHandler().GetLevelInfo().AudioSavedInfoData.StartTime = startTime;
            GetLevelHandler().GetLevelInfo().AudioSavedInfoData.EndTime = endTime;
            // With new audio info, saving goes through SaveMusic, which also replaces the audio
            // data and refreshes the waveform; otherwise only the info is saved.
            if (audioFileInfo != null)
            {
                SaveMusic(audioFileInfo);
                return;
            }

            SaveInfo(GetLevelHandler().GetLevelInfo());
        }

        /// <summary>
        /// Returns an empty string when no level is current.
        /// </summary>
        public string GetCurrentLevelId()
        {
            return GetLevelHandler() == null ? "" : GetLevelHandler().LevelId;
        }

        public float GetRunBaseLine()
        {
            return 0;
        }

        /// <summary>
        /// Sets the current local level's upload flag and saves it; turning it off also clears
        /// RemoteId, and turning it on raises LevelCanBeUploadedEvent.
        /// </summary>
        public void LevelCanBeUpload(bool canBe)
        {
            var levelEditData = GetLocalLevelHandler().GetLevelEditData();
            levelEditData.CanBeUpload = canBe;
            // The info is saved here only when the flag goes off, since RemoteId is the only info
            // change.
            if (!canBe)
            {
                var info = GetLocalLevelHandler().GetLevelInfo();
                info.RemoteId = "";
                GetLocalLevelHandler().SaveLevelInfo(info);
            }

            // The edit data is saved in both cases, under the current level id.
            GetLocalLevelHandler().SaveLevelEditData(GetCurrentLevelId(), levelEditData);
            if (canBe)
            {
                LevelCanBeUploadedEvent?.Invoke(GetCurrentLevelId());
            }
        }

        /// <summary>
        /// Computes the player's speed and the music time at a given x by summing travel time
        /// across the speed blocks placed before that x.
        /// </summary>
        public void GetLevelStartInfo(float startPosition, out float startSpeed, out float startMusicTime)
        {
            // The speed list comes from the defaults for LevelMode.None, as in
            // GetCurrentLevelPlayerSpeed.
            var settings = DataConfigManager.GetInstance().GetDefaultPlayerData(LevelMode.None);
            startSpeed = GetCurrentLevelPlayerSpeed();
            var dictionary = ObjectManager.GetInstance().GetObjectListByType(ObjectType.SpeedBlock);
            // Music time starts at the audio's StartTime, and travel time is added to it.
            startMusicTime = GetCurrentLevelInfo().AudioSavedInfoData.StartTime;

            // With no speed blocks the player keeps the level speed all the way; startPosition 40
            // at speed 4 adds 10 seconds.
            if (dictionary == null || dictionary.Count < 1)
            {
                startMusicTime += startPosition / startSpeed;
                return;
            }


            // Only blocks strictly left of startPosition count; a block exactly at startPosition
            // is left out.
            List<SpeedBlock> speedBlocks = new List<SpeedBlock>();
            foreach (var value in dictionary.Values)
            {
                if (value.GetPosition().x >= startPosition)
                {
                    continue;
                }

                speedBlocks.Add(value as SpeedBlock);
            }

            // If every block lies at or past startPosition, the constant-speed case applies.
            if (speedBlocks.Count < 1)
            {
                startMusicTime += startPosition / startSpeed;
                return;
            }

            // Blocks are sorted by x, since the time sum walks them from left to right.
            speedBlocks.Sort(SortBlock);

            // The stretch from x = 0 to the first block runs at the level's starting speed.
            var sumTime = speedBlocks[0].GetPosition().x / startSpeed;

            // Each gap between neighbouring blocks runs at the speed the left block sets; with a
            // list of [4, 6, 8], a level-1 block at x 10 and a level-2 block at x 30, this adds
            // (30 - 10) / 6 = 3.33.
            for (int i = 0; i < speedBlocks.Count - 1; i++)
            {
                var level = (int)speedBlocks[i].GetSpeedLevel();
                var speed = settings.speedList[level];
                var duringTime = (speedBlocks[i + 1].GetPosition().x - speedBlocks[i].GetPosition().x) / speed;
                sumTime += duringTime;
            }

            // The last stretch runs at the last block's speed; continuing the example with
            // startPosition 40, it adds (40 - 30) / 8 = 1.25, for a total of 2.5 + 3.33 + 1.25 =
            // 7.08 seconds.
            var lastSpeed = settings.speedList[(int)speedBlocks[speedBlocks.Count - 1].GetSpeedLevel()];
            sumTime += (startPosition - speedBlocks[speedBlocks.Count - 1].GetPosition().x) / lastSpeed;

            // The returned speed is the one in force at startPosition, which is 8 in the example.
            startSpeed = lastSpeed;
            startMusicTime += sumTime;
        }

        /// <summary>
        /// Orders blocks by ascending x; blocks with equal x compare as equal.
        /// </summary>
        private int SortBlock(SpeedBlock a, SpeedBlock b)
        {
            if (a.GetPosition().x > b.GetPosition().x)
            {
                return 1;
            }

            if (a.GetPosition().x < b.GetPosition().x)
            {
                return -1;
            }

            return 0;
        }
    }
}
