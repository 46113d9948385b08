/*
 * Forwards attack and jump press and release input from whichever IPlayerController matches the
 * chosen control mode to the current level's Player. Controllers register under the integer from
 * their GetControlMode, and this module registers itself under -1 as a fallback. SetMode moves the
 * four event subscriptions from the old controller to the one for the new mode. The mode is read
 * from the "player_control_data" user data at login, at level init and when editor play starts.
 * The Player is fetched only once a level plays.
 */
using Script.Events;
using Script.Interfaces;
using Script.Manager.Level;
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Storage;
using Script.Manager.Storage.UserStorage;
using System;
using System.Collections.Generic;
using UgcCore.EventCore;

namespace Script.Module.Control
{
    public class PlayerControlModule : GameModuleBase, IPlayerController
    {
        public event Action ReleaseAttackEvent;
        public event Action PressAttackEvent;

        public event Action ReleaseJumpEvent;
        public event Action PressJumpEvent;

        /// <summary>
        /// Null until OnLevelPlay runs; the input handlers below use it without a check.
        /// </summary>
        private Player _player;

        /// <summary>
        /// Starts at -1, which is the same key this module registers under.
        /// </summary>
        private int _mode = -1;
        /// <summary>
        /// Keyed by each controller's GetControlMode value; if two controllers share a key, only
        /// the first one registered is kept.
        /// </summary>
        private Dictionary<int, IPlayerController> _controlsList;
        private IPlayerController _currentController;
        /// <summary>
        /// 初始化模块
        /// </summary>
        protected override void OnInited()
        {
            base.OnInited();
            _controlsList = new Dictionary<int, IPlayerController>();
            // Since _mode is still -1, registering here also calls SetMode(-1), which finds this
            // module and hooks its own events.
            Register(this);
            _currentController = this;
            // Login hookup waits for GameModuleInited so that OnAllModuleInited can reach
            // AccountModule.
            _gameManager.GameModuleInited += OnAllModuleInited;
            LevelManager.GetInstance().LevelPlayEvent += OnLevelPlay;
            LevelManager.GetInstance().LevelEditPlayEvent += OnLevelEditPlay;
            LevelManager.GetInstance().LevelPlayQuitEvent += OnQuitLevel;
            LevelManager.GetInstance().LevelPlayInitedEvent += OnLevelInit;
            //绑定UI输入
            Register(_gameApplication.BindToIOInput<JoyStickController>());
        }

        private void OnLevelInit()
        {
            ReflahMode();
        }

        /// <summary>
        /// Detaches the handlers and falls back to this module but keeps _mode, so the next SetMode
        /// unsubscribes from this module.
        /// </summary>
        private void OnQuitLevel()
        {
            if (_currentController != null)
            {
                _currentController.PressAttackEvent -= OnPressAttack;
                _currentController.PressJumpEvent -= OnPressJump;
                _currentController.ReleaseJumpEvent -= OnReleaseJump;
                _currentController.ReleaseAttackEvent -= OnReleaseAttack;
            }
            _currentController = this;
        }

        /// <summary>
        /// Starting editor play rereads the mode before fetching the player; stopping it is handled
        /// like quitting a level.
        /// </summary>
        private void OnLevelEditPlay(bool isPlay)
        {
            if (isPlay)
            {
                ReflahMode();
                OnLevelPlay();
            }
            else
            {
                OnQuitLevel();
            }
        }

        private void OnLevelPlay()
        {
            _player = Manager.Object.ObjectManager.GetInstance().GetPlayer();
        }

        public void Register(IPlayerController playerController)
        {
            if (!_controlsList.ContainsKey(playerController.GetControlMode()))
            {
                _controlsList.Add(playerController.GetControlMode(), playerController);
            }
            // Hooks a controller that registers after its mode was already chosen, e.g. if mode 2
            // was set first, registering the controller for 2 now calls SetMode(2).
            if (_mode == playerController.GetControlMode())
            {
                SetMode(_mode);
            }
        }

        /// <summary>
        /// Removing the active controller leaves _currentController pointing at it and its events
        /// still subscribed.
        /// </summary>
        public void UnRegister(IPlayerController playerController)
        {
            if (_controlsList.ContainsKey(playerController.GetControlMode()))
            {
                _controlsList.Remove(playerController.GetControlMode());
            }
        }

        /// <summary>
        /// 所有模块初始化完成
        /// </summary>
        private void OnAllModuleInited()
        {
            //绑定操作方式
            var account = GetModule<Module.Account.AccountModule>();
            account.LoginSuccessedEvent += OnUserLogin;
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        private void OnUserLogin()
        {
            //local config
            PlayerControlUserData userData = LocalStorageManager.GetInstance().GetUserData<PlayerControlUserData>("player_control_data");
            SetMode(userData.Mode);
        }

        public int GetControlMode()
        {
            return -1;
        }

        public int GetCurrentMode()
        {
            return _mode;
        }

        /// <summary>
        /// Applies the new mode at once, then saves it, so ReflahMode and later logins read it
        /// back.
        /// </summary>
        public void SetControlMode(int index)
        {
            //更改本地玩家保存的数据
            PlayerControlUserData userData = LocalStorageManager.GetInstance().GetUserData<PlayerControlUserData>("player_control_data");
            UnityEngine.Debug.Log(userData);
            userData.Mode = index;
            SetMode(index);
            //更改设置的模式
            LocalStorageManager.GetInstance().SaveUserData("player_control_data", userData);
        }

        public void ReflahMode()
        {
            PlayerControlUserData userData = LocalStorageManager.GetInstance().GetUserData<PlayerControlUserData>("player_control_data");
            SetMode(userData.Mode);
        }

        /// <summary>
        /// Always unsubscribes before the lookup. For a mode with no registered controller,
        /// TryGetValue leaves _currentController null, so no input is forwarded while _mode still
        /// records the value.
        /// </summary>
        private void SetMode(int mode)
        {
            _mode = mode;
            if (_currentController != null)
            {
                _currentController.PressAttackEvent -= OnPressAttack;
                _currentController.PressJumpEvent -= OnPressJump;
                _currentController.ReleaseJumpEvent -= OnReleaseJump;
                _currentController.ReleaseAttackEvent -= OnReleaseAttack;
            }
            if (_controlsList.TryGetValue(mode, out _currentController))
            {
                _currentController.PressAttackEvent += OnPressAttack;
                _currentController.PressJumpEvent += OnPressJump;
                _currentController.ReleaseJumpEvent += OnReleaseJump;
                _currentController.ReleaseAttackEvent += OnReleaseAttack;
            }
        }

        private void OnPressJump()
        {
            _player.OnTouchDown();
        }

        private void OnReleaseJump()
        {
            _player.OnTouchUp();
        }

        private void OnPressAttack()
        {
            _player.Attack();
        }

        private void OnReleaseAttack()
        {
            _player.AttackEnd();
        }
    }
}
