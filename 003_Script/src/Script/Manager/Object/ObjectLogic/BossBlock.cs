/*
 * A boss that is hidden when play starts and appears when its trigger check fires. Its animation
 * settings come from the object's own JSON when it is player-editable, otherwise from the config
 * data. Those settings also decide the trigger style, which is area, vertical or horizontal.
 * StartCheck builds and starts the matching check, and Trigger shows the container and starts the
 * animator. Restoring to edit shows the boss and stops the check; restoring to play hides it and
 * starts a fresh check.
 */
using System;
using Script.GameLogic.BossBlockLogic;
using Script.Interfaces;
using Script.Manager.Game;
using Script.Manager.Level;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic.BossBlockV2;
using Script.Manager.Storage;
using Script.Module.Storage.UserStorage;
using PhysicsProject.Scripts.Physics;
using Tmp;
using UnityEngine;
using Script.World.Controller.Boss.Trigger;

namespace Script.Manager.Object.ObjectLogic
{
    public class BossBlock : CollidableObject,IRestorable, IReviveRestore, IPanelEditableObject
    {

        public event Action<BossBlock> BossDiedEvent;
        private BossBlockData _bossData;
        private PhysicsItemBoss _physicsItemBoss;
        private float _currentHP;
        private Material[] _materials;
        private Vector3 _startRotation;
        private Vector3 _startScale;
        private ParticleSystem _diedEffect;
        private AnimationFrameEvent _bossAttackEvent;
        private bool _hasTriggered;
        private Bounds _triggerBounds;
        private BossTriggerCheckBase _triggerCheck;
        
        /// <summary>
        /// Nothing in this class assigns this, so it stays false, selecting config data, unless a
        /// derived class sets it before content is built.
        /// </summary>
        protected bool _isEditableByPlayer;
        private BossBlockJsonData _bossBlockJsonData
        {
            get => _objectData as BossBlockJsonData;
            set => _objectData = value;
        }
        protected PhysicsItemAnimatorNPC _physicsItemAnimator;
        private AnimatorData _animatorData;


        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
        }

        protected override void EnterEditPlayState()
        {
            base.EnterEditPlayState();
            if (IsBinding())
            {
                return;
            }
            _physicsItemAnimator.Reset();
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemAnimator.SetData(GetAnimatorData());
            _container.gameObject.SetActive(false);
            StartCheck();
        }

        public virtual void RestoreToEdit()
        {
            Visible = true;
            _triggerCheck?.Stop();
            _physicsItemAnimator.Reset();
        }

        public virtual void RestoreToPlay()
        {
            _physicsItemAnimator.Reset();
            _container.gameObject.SetActive(false);
            StartCheck();
        }

        public IPanelEditableData GetEditData()
        {
            return _bossBlockJsonData;
        }
        public void EditComplete(IPanelEditableData panelEditableData)
        {
        }

        private void StartCheck()
        {
            // Any earlier check is stopped before being replaced, so repeated play restores do not
            // leave two checks running.
            _triggerCheck?.Stop();
            // A trigger way of None is resolved from the level mode and written back: Free gives
            // Area, Parkour and Shooter give Vertical, and any other mode gives Area. Later calls
            // then skip this step.
            if (_bossData.TriggerWay == BossTriggerWay.None)
            {
                switch (LevelManager.GetInstance().GetLevelMode())
                {
                    case LevelMode.Free:
                        _bossData.TriggerWay = BossTriggerWay.Area;
                        break;
                    case LevelMode.Parkour:
                    case LevelMode.Shooter:
                        _bossData.TriggerWay = BossTriggerWay.Vertical;
                        break;
                    default:
                        _bossData.TriggerWay = BossTriggerWay.Area;
                        break;
                }
            }

            // Unknown values fall back to an area check, so a check always exists before it is
            // subscribed to and started.
            switch (_bossData.TriggerWay)
            {
                case BossTriggerWay.Area:
                    _triggerCheck = new BossTriggerArea(this);
                    break;
                case BossTriggerWay.Vertical:
                    _triggerCheck = new BossTriggerVertical(this);
                    break;
                case BossTriggerWay.Horizontal:
                    _triggerCheck = new BossTriggerHorizontal(this);
                    break;
                default:
                    _triggerCheck = new BossTriggerArea(this);
                    break;
            }

            _triggerCheck.TriggerEvent += Trigger;

            _triggerCheck.Start();
        }

        /// <summary>
        /// Raised by the trigger check. Makes the boss visible and starts its animation.
        /// </summary>
        private void Trigger()
        {
            _container.gameObject.SetActive(true);
            _hasTriggered = true;
            _physicsItemAnimator.Activate();
        }

        public override void Destroy()
        {
            base.Destroy();
            _triggerCheck?.Stop();
        }

        public BossBlockData GetBossBlockData()
        {
            return _bossData;
        }

        /// <summary>
        /// Always 0 for bosses, unlike BeatBlock, which records a frame count.
        /// </summary>
        public int GetTriggeredFrame()
        {
            return 0;
        }
        
        public BossBlock(CollidableObjectData objectData) : base(objectData)
        {
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            
            InitData();
        }
        
        /// <summary>
        /// Runs on every content update. A non-editable boss with no PhysicsBossSettings throws,
        /// naming its source id. Missing JSON in either source gives default settings. The trigger
        /// way is rebuilt from the settings each time. The animator component is added only while
        /// the field is still null.
        /// </summary>
        protected void InitData()
        {
            if (_isEditableByPlayer)
            {
                if (!string.IsNullOrEmpty(_bossBlockJsonData.json))
                {
                    _animatorData = JsonUtility.FromJson<AnimatorData>(_bossBlockJsonData.json);
                }
                else
                {
                    _animatorData = new AnimatorData();
                }
            }
            else
            {
                PhysicsBossSettings config = GetConfigData<PhysicsBossSettings>();
                if (config == null)
                {
                    throw new Exception("PhysicsBossSettings is null (srcId: " + GetSrcId() + ")");
                }
                
                if (!string.IsNullOrEmpty(config.configJson))
                {
                    _animatorData = JsonUtility.FromJson<AnimatorData>(config.configJson);
                }
                else
                {
                    _animatorData = new AnimatorData();
                }
            }

            _bossData = new BossBlockData
            {
                TriggerWay = _animatorData.triggerMethod
            };
            
            if (_physicsItemAnimator == null)
            {
                _physicsItemAnimator = _content.gameObject.AddComponent<PhysicsItemAnimatorNPC>();
            }
        }
        
        protected override void OnLocated()
        {
            base.OnLocated();
            if (_physicsItemAnimator != null)
            {
                _physicsItemAnimator.SetStartPosition(_container.transform.position);
            }
        }
        
        /// <summary>
        /// Editable bosses return the cached settings. Others reread configJson on every call,
        /// keeping the cache when it is empty.
        /// </summary>
        public AnimatorData GetAnimatorData()
        {
            if (_isEditableByPlayer)
            {
                return _animatorData;
            }
            
            PhysicsBossSettings config = GetConfigData<PhysicsBossSettings>();
            
            if (!string.IsNullOrEmpty(config.configJson))
            {
                _animatorData = JsonUtility.FromJson<AnimatorData>(config.configJson);
            }

            return _animatorData;
        }
        
        public void Discard()
        {
        }
        
        /// <summary>
        /// The trigger way changes at once, so the next StartCheck uses it. The JSON is stored in
        /// object data only for player-editable bosses.
        /// </summary>
        public void SaveData(AnimatorData animatorData)
        {
            _animatorData = animatorData;
            _bossData.TriggerWay = _animatorData.triggerMethod;
            string json = JsonUtility.ToJson(animatorData);
            

            if (_isEditableByPlayer)
            {
                _bossBlockJsonData.json = json;
            }
        }
        
        public Transform GetTransform()
        {
            return _container.transform;
        }
    }
}
