/*
 * Drives the level's player: it adds a PlayerController to the container, forwards touch and
 * attack input to it, and keeps a PlayerState record (plane, attack, speed level, guns) in step
 * with the controller's fly and combat callbacks. Each content load swaps in a new animation
 * control, refreshes the clothes and finds a weapon attach point, and weapon models are then
 * loaded asynchronously through a short coroutine. Start registers a fixed-update check that
 * reports a cause of death when the player drops below y 0 or falls behind the camera's left view
 * bound. Die then polls until the body leaves the view and raises DieCompleteEvent a second later.
 * Stop undoes Start and resets the state from the object data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PhysicsProject.Scripts.Physics;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Game.State;
using Script.Manager.Level;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic;
using Script.Module.Object;
using Script.Module.Object.ObjectData;
using UgcCore.ObjectCore.Logic;
using Script.Module.Effects;
using UgcCore.Effects;
using UgcCore.Interfaces;
using UgcCore.TimerCore;
using UnityEngine;
using Script.Module.Account;

namespace Script.Manager.Object.ObjectLogic
{
    /// <summary>
    /// The IMove members are implemented explicitly, so they are reachable only through an IMove
    /// reference.
    /// </summary>
    public sealed class Player : CollidableObject , IRestorable , IMove
    {
        PlayerObjectData _playerObjectData;
        float lastSpringJumpTime;
        /// <summary>
        /// Set in the constructor, so it refers to the most recently constructed Player; Destroy
        /// does not clear it.
        /// </summary>
        public static Player CurrentPlayer { get; private set; }

        private PlayerController _playerController;

        /// <summary>
        /// Raised from Die with this player as the argument, before DieUpdate polling starts.
        /// </summary>
        public event Action<CommonObject> DieEvent;
        /// <summary>
        /// Raised from DieUpdate once the body has been out of view for more than one second.
        /// </summary>
        public event Action DieCompleteEvent;

        public event Action ProcessJumpEvent;
        public event Action ProcessJumpEndEvent;

        public event Action ProcessAttackEvent;
        public event Action ProcessAttackEndEvent;

        public bool IsDead { get; private set; }

        /// <summary>
        /// Write-only pass-through to the controller's hover-jump flag.
        /// </summary>
        public bool ShouldProcessHoverJump
        {
            set
            {
                _playerController.shouldProcessHoverJump = value;
            }
        }

        public PlayerController PlayerController
        {
            get { return _playerController; }
        }

        private Dictionary<Module.Object.Death, Script.Config.ConfigData.DeathTackDataItem> _deathTackDatas;

        public GameObject WeaponModel
        {
            get { return _weaponModel; }
        }


        /// <summary>
        /// Bookkeeping for DieUpdate: set once the body has left the view, with the time that
        /// happened; it is cleared only in Start.
        /// </summary>
        bool bcheckReturn = false;
        float lastTimeAfterDeath;

        public PlayerState CurrentState { get; private set; }

        public LevelMode CurrentLevelMode { get; private set; }

        /// <summary>
        /// Set by Stop and cleared by Start; while it is set, Update skips the death and speed
        /// checks.
        /// </summary>
        bool _isStoped = false;

        AnimationStateDefine currentAnimationState;

        ParticleSystem runEffect;

        private GameObject _speed5Effect;
        private EffectModule _effectModule;
        private EffectEntity _hightSpeedEffect;

        bool IsOnLand;
        bool IsFlying;

        /// <summary>
        /// Subscribes to login and level-init events. Destroy removes these same three handlers, so
        /// a Player keeps receiving them until it is destroyed.
        /// </summary>
        public Player(PlayerObjectData objectData) : base(objectData)
        {
            CurrentPlayer = this;
            IsDead = false;
            _effectModule = GameManager.GetInstance().GetModule<EffectModule>();
            GameManager.GetInstance().GetModule<AccountModule>().LoginSuccessedEvent += OnLoginSuccess;
            LevelManager.GetInstance().LevelEditInitedEvent += OnInit;
            LevelManager.GetInstance().LevelPlayInitedEvent += OnInit;
        }

        /// <summary>
        /// Starts the run animation after a 0.02 second delay, and only when the flag is true.
        /// </summary>
        private void OnEidtPlay(bool obj)
        {
            if (obj)
            {
                new TimerDelay(0.02f, OnLevelStart).Start();
            }
        }

        /// <summary>
        /// Null-conditional because animationControl exists only after the first ContentUpdated.
        /// </summary>
        void OnLevelStart()
        {
            animationControl?.Run(LevelManager.GetInstance().GetLevelMode());
        }

        void OnInit()
        {
            animationControl?.PrepareAnimation(LevelManager.GetInstance().GetLevelMode());
        }

        /// <summary>
        /// Accounts without role data leave the clothes as they are; otherwise the role image and
        /// equipment are applied together.
        /// </summary>
        private void OnLoginSuccess()
        {
            var accountModule = GameManager.GetInstance().GetModule<AccountModule>();
            if (accountModule.CurrentAccount.roleData == null) return;
            var imgId = accountModule.CurrentAccount.roleData.GetRoleImg();
            var equips = accountModule.CurrentAccount.roleData.GetRoleEquip();
            playerClothes.SetClothes(imgId , equips);
        }
        
        
        /// <summary>
        /// The controller is created and initialised with the physics settings before the default
        /// speed level is pushed into it. From then on, its fly, human and combat callbacks keep
        /// CurrentState updated.
        /// </summary>
        protected override void InitContainer()
        {
            base.InitContainer();
            _playerObjectData = _objectData as PlayerObjectData;
            _playerController = _container.gameObject.AddComponent<PlayerController>();

            _playerController.InitData(_playerObjectData.PhysicsPlayerSettingsData);
            _playerController.onSetAsFlyState += OnSetAsFlyState;
            _playerController.onSetAsHumanState += OnSetAsHumanState;
            _playerController.onEnterCombatMode += OnEnterCombat;
            _playerController.onExitCombatMode += OnExitCombat;
            SetPlayerSpeedLevel(_playerObjectData.PhysicsPlayerSettingsData.DefaultSpeedLevel);

            playerClothes = new PlayerClothes(this);
        }

        /// <summary>
        /// This handler and the next both reload the weapon with source 400000 through the
        /// coroutine executor.
        /// </summary>
        private void OnLevelEditPlayEvent(bool obj)
        {
            _gameApplication.GetCoroutineExecutor().StartCoroutine(ChangeWeapon(400000));
        }

        
        private void OnLevelPlayEvent()
        {
            _gameApplication.GetCoroutineExecutor().StartCoroutine(ChangeWeapon(400000));
        }   
        /// <summary>
        /// Waits 0.01 seconds, then destroys the previous model and requests the new source
        /// asynchronously, but only when an attach point was found. Without one, nothing is loaded
        /// and the old model is kept.
        /// </summary>
        IEnumerator ChangeWeapon(int srcId)
        {
            yield return new WaitForSeconds(0.01f);
            if(_weaponPoint != null)
            {
                    if(_weaponModel != null)
                    {
                        GameObject.Destroy(_weaponModel);
                    }

                    _gameApplication.GetGameResourcesLoader().LoadObjectSource(srcId,OnLoadWeaponCallback);
            }
        }
        
        /// <summary>
        /// The instance is parented to the attach point, then its local position and rotation are
        /// zeroed, so it sits exactly on that point whatever world pose it was created with. The
        /// model starts inactive.
        /// </summary>
        private void OnLoadWeaponCallback(ILoader obj)
        {
            var model = obj.GetLoadedResource();
            _weaponModel = GameObject.Instantiate(model as GameObject,_weaponPoint,true);
            _weaponModel.transform.localPosition = Vector3.zero;
            _weaponModel.transform.localRotation = Quaternion.identity;
            _weaponModel.SetActive(false);
        }
        /// <summary>
        /// Applies a saved state. Controller transitions run only for fields that differ from the
        /// current state: plane None switches to humanoid and Plane starts flying; attack None
        /// exits combat and Sword enters it. Any other attack value makes no controller call. The
        /// passed state is then stored whole, replacing whatever the callbacks wrote meanwhile.
        /// Example: current Plane/Sword and saved None/Sword, so only SetAsHumanoidState runs.
        /// </summary>
        public void InitState(PlayerState state)
        {
            if(CurrentState.PlaneState != state.PlaneState)
            {
                if(state.PlaneState == PlayerPlaneState.None)
                {
                    _playerController.SetAsHumanoidState();
                }

                if(state.PlaneState == PlayerPlaneState.Plane)
                {
                    _playerController.StartFly();
                }
            }

            if(CurrentState.AttackState != state.AttackState)
            {
                if(state.AttackState == PlayerAttackState.None)
                {
                    _playerController.ExitCombatMode();
                }
                if(state.AttackState == PlayerAttackState.Sword)
                {
                    _playerController.EnterCombatMode();
                }
            }
            SetPlayerSpeedLevel(state.SpeedLevel);
            CurrentState = state;
        }

        /// <summary>
        /// Each controller callback copies the state, changes one field and writes it back, leaving
        /// the plane, speed and gun fields untouched.
        /// </summary>
        private void OnExitCombat()
        {
            var state = CurrentState;
            state.AttackState = PlayerAttackState.None;
            CurrentState = state;
        }

        /// <summary>
        /// The stored attack state follows the controller's isShootout flag, recording its gun
        /// names for Shoot. The weapon to load follows the callback argument instead: Sword loads
        /// source 400000, Shoot loads 400001, and any other value loads nothing.
        /// </summary>
        private void OnEnterCombat(PlayerAttackState playerAttackState)
        {
            var state = CurrentState;
            if (_playerController.isShootout)
            {
                var gunNames = _playerController.GetGunNames();
                state.AttackState = PlayerAttackState.Shoot;
                state.GunsList = gunNames;
            }
            else
            {
                state.AttackState = PlayerAttackState.Sword;
            }
            CurrentState = state;
            switch (playerAttackState)
            {
                case PlayerAttackState.Sword:
                    _gameApplication.GetCoroutineExecutor().StartCoroutine(ChangeWeapon(400000));
                     break;
                case PlayerAttackState.Shoot:
                    _gameApplication.GetCoroutineExecutor().StartCoroutine(ChangeWeapon(400001));
                    break;
            }

        }

        private void OnSetAsHumanState()
        {
            var state = CurrentState;
            state.PlaneState = PlayerPlaneState.None;
            CurrentState = state;
        }

        private void OnSetAsFlyState()
        {
            var state = CurrentState;
            state.PlaneState = PlayerPlaneState.Plane;
            CurrentState = state;
        }

        /// <summary>
        /// Of all game states, only GamePlay adds EnterGamePlayState, after the base handling.
        /// </summary>
        protected override void OnGameStateChangedEvent(GameStateDefine stateDefine)
        {
            base.OnGameStateChangedEvent(stateDefine);
            if (stateDefine == GameStateDefine.GamePlay)
            {
                EnterGamePlayState();
            }

        }

        /// <summary>
        /// Rebuilds everything tied to the loaded model. The old animation control releases its
        /// events before a new one is made for the current SrcId, with Die handed to it as the
        /// death callback. The new control must exist before its own ContentUpdated call below.
        /// </summary>
        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            
            animationControl?.DestoyEvent();
            
            animationControl = AnimationFactory.GetInstance().GetAnimationControl(
                _objectData.SrcId,
                _gameApplication.AppCamera,
                this,
                _effectModule,
                Die
            );
            
            
            playerClothes.ContentUpdated(_content);
            
            _playerController.SetBody(_content);
            
            animationControl.ContentUpdated(_content,_animator);
            
            // Transform.Find returns null when this bone path is missing from the model, and then
            // ChangeWeapon loads no weapon.
            _weaponPoint = _content.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/Guajian_wuqi_R");
        }

        /// <summary>
        /// ContentUpdated reads SrcId for its animation lookup, so the id is written before the
        /// load starts.
        /// </summary>
        public void ChangeContent(int id)
        {
            _objectData.SrcId = id;
            LoadRealContent(id);
        }

        /// <summary>
        /// Marks the plane state so CurrentState matches the forced fly animation; no controller
        /// call is made here.
        /// </summary>
        public void ForceFlyMode()
        {
            animationControl.ForceFlyMode();
            var state = CurrentState;
            state.PlaneState = PlayerPlaneState.Plane;
            CurrentState = state;
        }

        public void SetGravity(float g)
        {
            _playerController.SetGravity(g);
        }

        public void PlayAnimation(string animationStateName)
        {
            if(_animator != null)
            {
                _animator.Play(animationStateName);
            }
        }

        /// <summary>
        /// 设置跳跃高度
        /// </summary>
        /// <param name="height"></param>
        public void SetJumpHeight(float height)
        {
            // Only the settings data changes here; no controller call is made.
            _playerObjectData.PhysicsPlayerSettingsData.jumpHeight = height;
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected override string GetContainerName()
        {
            return "MainPlayer";
        }

        /// <summary>
        /// The int is cast without a range check, so any number reaches the controller. The same
        /// number is mirrored into CurrentState so InitState can restore it later.
        /// </summary>
        public void SetPlayerSpeedLevel(int level)
        {
            _playerController.SpeedLevel = (SpeedLevel)level;
            var state = CurrentState;
            state.SpeedLevel = level;
            CurrentState = state;
        }

        /// <summary>
        /// Stop runs after base.Destroy and removes both fixed-update handlers; then the
        /// constructor's event subscriptions are undone.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            Stop();
            GameManager.GetInstance().GetModule<AccountModule>().LoginSuccessedEvent -= OnLoginSuccess;
            LevelManager.GetInstance().LevelEditInitedEvent -= OnInit;
            LevelManager.GetInstance().LevelPlayInitedEvent -= OnInit;
        }

        /// <summary>
        /// Clears the stop and death flags, begins the controller and animation, starts the run
        /// animation at once and registers Update on the fixed-update timer. Stop removes that
        /// registration.
        /// </summary>
        public void Start()
        {
            _isStoped = false;
            IsDead = false;
            _playerController.Begin();
            animationControl?.Start();
            OnLevelStart();
            Timer.AddFixedUpdateEvent(Update);
            bcheckReturn = false;
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();

            _playerController.OnEnterPlayState();
        }

        /// <summary>
        /// Parks the player at (-9999, -9999), far outside the view, and tells the controller it is
        /// off screen.
        /// </summary>
        public void MoveOutView()
        {
            SetPosition(-9999, -9999);
            _playerController.isInView = false;
        }

        void Update(float time)
        {
            if (_isStoped)
            {
                return;
            }

            CheckDie();
            CheckSpeedUp();
        }

        void CheckSpeedUp()
        {
            animationControl?.CheckSpeedUp();
        }

        /// <summary>
        /// Skipped once dead. Falling behind the camera's left bound takes precedence over dropping
        /// below y 0. Either case only reports a cause to the animation control, which holds Die as
        /// its callback. Example: left bound 12 and player x 11.5 gives nip.
        /// </summary>
        void CheckDie()
        {
            if (IsDead == true)
            {
                return;
            }

            if(GetPosition().x < _gameApplication.AppCamera.GetViewBounds().x)
            {
                animationControl?.CauseOfDeath(Module.Object.Death.nip);
                return;
            }

            if (GetPosition().y < 0)
            {
                animationControl?.CauseOfDeath(Module.Object.Death.fall);
                return;
            }
        }
        
        /// <summary>
        /// CurrentState is replaced by a fresh state reset from the object data. Both Update and
        /// DieUpdate are removed, so no death processing continues after a stop.
        /// </summary>
        public void Stop()
        {
            _isStoped = true;
            _playerController.Halt();
            animationControl?.Stop();
            
            CurrentState = new PlayerState();
            var state = CurrentState;
            state.Reset(_objectData as PlayerObjectData);
            CurrentState = state;
            
            Timer.RemoveFixedUpdateEvent(Update);
            Timer.RemoveFixedUpdateEvent(DieUpdate);
        }

        /// <summary>
        /// This and the input methods below ignore calls while dead. Each forwards to the
        /// controller first and raises its event afterwards.
        /// </summary>
        public void Attack()
        {
            if (IsDead == true)
            {
                return;
            }

            _playerController.StartAttack();

            ProcessAttackEvent?.Invoke();
        }

        public void AttackEnd()
        {
            if (IsDead == true)
            {
                return;
            }
            _playerController.StopAttack();

            ProcessAttackEndEvent?.Invoke();
        }

        public void OnTouchDown()
        {
            if (IsDead == true)
            {
                return;
            }

            _playerController.OnTouchDown();

            ProcessJumpEvent?.Invoke();
        }

        public void OnTouchUp()
        {
            if (IsDead == true)
            {
                return;
            }

            _playerController.OnTouchUp();

            ProcessJumpEndEvent?.Invoke();
        }
        /// <summary>
        /// Same as the parameterless touch handlers, but passes the touch point to the controller.
        /// </summary>
        public void OnTouchDown(Vector2 point)
        {
            if (IsDead == true)
            {
                return;
            }

            _playerController.OnTouchDown(point);

            ProcessJumpEvent?.Invoke();
        }

        public void OnTouchUp(Vector2 point)
        {
            if (IsDead == true)
            {
                return;
            }

            _playerController.OnTouchUp(point);

            ProcessJumpEndEvent?.Invoke();
        }
        /// <summary>
        /// Starts DieUpdate on the fixed-update timer. From here on, input and CheckDie ignore the
        /// player until Start clears IsDead.
        /// </summary>
        public void Die()
        {
            IsDead = true;

            DieEvent?.Invoke(this);

            Timer.AddFixedUpdateEvent(DieUpdate);
        }

        /// <summary>
        /// Runs in two phases. First it waits until the container's y is below the view bounds' y
        /// and notes the time. Then, more than one second later, it unregisters itself and raises
        /// DieCompleteEvent. Example: the body leaves the view at time 20.0, and completion fires
        /// on the first fixed update after 21.0.
        /// </summary>
        void DieUpdate(float time)
        {
            if (!bcheckReturn)
            {
                //飞出视口不可见
                if (_gameApplication.AppCamera.GetViewBounds().y > _container.position.y)
                {
                    bcheckReturn = true;
                    lastTimeAfterDeath = UnityEngine.Time.time;
                    return;
                }
            }

            if (bcheckReturn && UnityEngine.Time.time - lastTimeAfterDeath > 1f)
            {
                Timer.RemoveFixedUpdateEvent(DieUpdate);
                if (DieCompleteEvent != null)
                {
                    DieCompleteEvent();
                }
            }
          
        }

        public float GetVerticalSpeed()
        {
            return _playerController.GetCurrentSpeed().y;
        }

        /// <summary>
        /// The controller's run speed, whereas GetCurrentHorizontalSpeed reads x of the current
        /// velocity.
        /// </summary>
        public float GetHorizontalSpeed()
        {
            return _playerController.GetCurrentRunSpeed();
        }

        public float GetCurrentHorizontalSpeed()
        {
            return _playerController.GetCurrentSpeed().x;
        }

        public void RestoreToEdit()
        {

        }

        public void RestoreToPlay()
        {
            _playerController.OnEnterPlayState();
        }

        public override bool CanGroup()
        {
            return false;
        }

        /// <summary>
        /// Loads the mode's default physics settings into both the object data and the controller.
        /// Shooter mode shrinks the container to 0.65 scale, refits every capsule collider on it,
        /// disables its box collider and forces fly mode. Other modes restore unit scale and
        /// humanoid colliders.
        /// </summary>
        public void SetMode(LevelMode levelMode)
        {
            CurrentLevelMode = levelMode;
            var defaultData = DataConfigManager.GetInstance().GetDefaultPlayerData(levelMode);
            SetConfigData(defaultData);
            _playerController.SetMode(levelMode);
            //飞机模式
            if (levelMode == LevelMode.Shooter)
            {
                if (_container)
                {
                    _container.transform.localScale = Vector3.one * 0.65f;
                    var playerCapsuleColliders = _container.GetComponents<CapsuleCollider>();
                    foreach (var capsuleCollider in playerCapsuleColliders)
                    {
                        capsuleCollider.center = new Vector3(0, -0.7f, 0);
                        capsuleCollider.radius = 0.5f;
                        capsuleCollider.height = 1;
                    }

                    _container.GetComponent<BoxCollider>().enabled = false;
                }

                ForceFlyMode();
                return;
            }

            //其它模式
            _container.transform.localScale = Vector3.one;
            _playerController.SetAsHumanoidCollider();
        }

        public void SetConfigData(PhysicsPlayerSettings playerConfigData)
        {
            _playerObjectData.PhysicsPlayerSettingsData = playerConfigData;
            _playerController.SetConfigData(playerConfigData);
        }

        /// <summary>
        /// Puts the controller back into play and stops DieUpdate; IsDead and the death bookkeeping
        /// keep their values until Start.
        /// </summary>
        public void Revive()
        {
            _playerController.OnEnterPlayState();
            Timer.RemoveFixedUpdateEvent(DieUpdate);
        }

        Vector3 IMove.GetSize()
        {
            return GetSize();
        }

        /// <summary>
        /// Moves by the given offset in x and y, keeping z, as GameCamera.Move does.
        /// </summary>
        void IMove.Move(Vector2 point)
        {
            var position = GetPosition();
            SetPosition(position.x + point.x, position.y + point.y);
        }

        /// <summary>
        /// Places the player at the point, keeping z.
        /// </summary>
        void IMove.MoveTo(Vector2 point)
        {
            SetPosition(point);
        }

        Vector3 IMove.GetPosition()
        {
            return GetPosition();
        }
        #region Animation

        /// <summary>
        /// Replaced on every ContentUpdated and null before the first one, hence the
        /// null-conditional calls.
        /// </summary>
        private AnimationControlBase animationControl;
        
        #endregion

        #region Clothes

        public PlayerClothes playerClothes;
        /// <summary>
        /// Found in ContentUpdated; the weapon model instance is destroyed before each reload.
        /// </summary>
        private Transform _weaponPoint;
        private GameObject _weaponModel;
        #endregion
    }
}
