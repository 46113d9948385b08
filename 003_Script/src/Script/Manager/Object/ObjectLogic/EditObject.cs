/*
 * Base for objects placed in the level editor, adding grouping, copying, selection, dragging and
 * erasing on top of CommonObject. After its content updates, it subscribes to GameManager state
 * changes. In edit state it also attaches an EditorRenderer, unless the object is marked as
 * binding. CheckState sends the current state to EnterEditState or EnterGamePlayState. Later
 * changes go to RestoreToEdit or EnterEditPlayState instead. The selection flags drive the
 * renderer highlight and SelectedEvent. Lifting moves the object to z -2, and locating restores
 * the z captured in InitContainer.
 */
using System;
using Script.Interfaces;
using Script.Manager.Game;
using Script.Manager.Game.State;
using Script.Manager.Object.ObjectRenderer;
using Script.Manager.Object.ObjectData;
using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class EditObject : CommonObject, IGroupableBlock,
        IEditable, ICopyable, ISelectable, IDragable, IErasable
    {
        protected EditorRenderer _editorRenderer;
        /// <summary>
        /// Last state seen by OnGameStateChangedEvent, used to drop repeated notifications; it
        /// starts at the enum's default value.
        /// </summary>
        protected GameStateDefine _lastState;
        protected GameManager _gameManager;

        /// <summary>
        /// Depth captured when the container is created; OnLocated puts the object back at this z
        /// after a lift.
        /// </summary>
        private float _originalZ;

        /// <summary>
        /// Raised with the new IsSelected value and this object each time Select or CancelSelect
        /// changes single selection.
        /// </summary>
        public event Action<bool, EditObject> SelectedEvent;

        public EditObject(EditObjectData objectData) : base(objectData)
        {
            _gameManager = GameManager.GetInstance();
        }

        protected override void InitContainer()
        {
            base.InitContainer();
            _originalZ = GetPosition().z;
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();

            //监听场景状态
            _gameManager.GameStateChangedEvent += OnGameStateChangedEvent;

            if (_gameManager.GetCurrentState() == GameStateDefine.Edit)
            {
                AddObjectRenderer();
            }
        }

        protected override void RemoveContent()
        {
            base.RemoveContent();

            //移除场景状态监听
            _gameManager.GameStateChangedEvent -= OnGameStateChangedEvent;
        }


        protected override void CheckState()
        {
            base.CheckState();
            var stateDefine = _gameManager.GetCurrentState(); //获取当前状态
            InitWithState(stateDefine);
        }


        protected virtual void AddObjectRenderer()
        {
            // Objects marked as binding get no editor renderer here, so _editorRenderer keeps its
            // previous value and the renderer checks below are skipped while it is unset.
            if (IsBinding())
            {
                return;
            }
            
            // Reuses a component already on the container so that repeated content updates don't
            // stack several EditorRenderers.
            _editorRenderer = _container.GetComponent<EditorRenderer>();
            if (!_editorRenderer)
            {
                _editorRenderer = _container.gameObject.AddComponent<EditorRenderer>();
            }

            _editorRenderer.Init(this, _gameApplication);
        }

        private void SetIsCopied(bool isCopied)
        {
            if (isCopied)
            {
                // Marking as copied also clears IsLocated; SetIsCopied(false) only turns off the
                // copy highlight and never sets IsLocated back.
                IsLocated = false;
            }

            if (_editorRenderer)
            {
                _editorRenderer.SetCopySelect(isCopied);
            }
        }

        private void InitWithState(GameStateDefine stateDefine)
        {
            // Only Edit and GamePlay are handled on the initial check; any other state, such as
            // EditPlay, does nothing here.
            if (stateDefine == GameStateDefine.Edit)
            {
                EnterEditState();
                return;
            }

            if (stateDefine == GameStateDefine.GamePlay)
            {
                EnterGamePlayState();
            }
        }


        protected virtual void OnGameStateChangedEvent(GameStateDefine stateDefine)
        {
            // Repeated states are ignored. Edit reaches RestoreToEdit only if the subclass
            // implements IRestorable. EditPlay enters play. Any other state, such as GamePlay,
            // only updates _lastState.
            if (_lastState == stateDefine)
            {
                return;
            }

            _lastState = stateDefine;
            if (stateDefine == GameStateDefine.Edit)
            {
                (this as IRestorable)?.RestoreToEdit();
                return;
            }

            if (stateDefine == GameStateDefine.EditPlay)
            {
                EnterEditPlayState();
                return;
            }
        }

        protected virtual void EnterEditState()
        {
        }

        protected virtual void EnterGamePlayState()
        {
            // Gameplay and edit-play both end in EnterPlayState, so a subclass that overrides only
            // EnterPlayState gets the same setup in both.
            EnterPlayState();
        }

        protected virtual void EnterEditPlayState()
        {
            EnterPlayState();
        }

        protected virtual void EnterPlayState()
        {
        }


        public override void Destroy()
        {
            base.Destroy();
            //释放事件
            SelectedEvent = null;

            //移除场景状态监听
            _gameManager.GameStateChangedEvent -= OnGameStateChangedEvent;
        }


        public bool IsSelected { get; private set; }

        public bool IsMultiSelected { get; private set; }


        protected virtual void OnSelected()
        {
            if (_editorRenderer)
            {
                _editorRenderer.SetClickSelected(IsSelected);
            }

            SelectedEvent?.Invoke(IsSelected, this);
        }

        public void SetSelectedFrameVisible(bool visible)
        {
            if (!_editorRenderer)
            {
                return;
            }

            // The highlight shows only when the object is selected and visible is true; in every
            // other case it is turned off.
            if (IsSelected && visible)
            {
                _editorRenderer.SetClickSelected(true);
            }
            else
            {
                _editorRenderer.SetClickSelected(false);
            }
        }

        protected virtual void OnMultiSelected()
        {
        }


        protected override void OnLifted()
        {
            base.OnLifted();
            var localPosition = GetPosition();
            localPosition.z = -2;
            SetPosition(localPosition);
        }

        protected override void OnLocated()
        {
            base.OnLocated();

            SetIsCopied(false);

            var localPosition = GetPosition();
            localPosition.z = _originalZ;
            SetPosition(localPosition);
        }

        public override void CalculateLocation()
        {
            if (IsBinding())
            {
                return;
            }

            base.CalculateLocation();
        }


        #region IGroupableBlock

        public virtual bool CanGroup()
        {
            return true;
        }

        #endregion
        

        #region IBinding

        public bool IsBinding()
        {
            if (CanGroup())
            {
                // The stored flag is read only when CanGroup is true, so a subclass returning
                // false from CanGroup always reports unbound, whatever SetBinding wrote.
                return (_objectData as EditObjectData).IsBinding;
            }

            return false;
        }

        public void SetBinding(bool value)
        {
            (_objectData as EditObjectData).IsBinding = value;
        }

        #endregion

        #region ICopyable

        public virtual bool CanCopy()
        {
            return true;
        }

        //可以拖拽复制
        public virtual bool CanDragCopy()
        {
            return true;
        }

        public void BeforeCopy()
        {
        }


        public void Copied()
        {
            // Only objects that allow both copying and drag-copying get the copy flag and a
            // recomputed location; all others return unchanged.
            if (!CanCopy())
            {
                return;
            }

            if (!CanDragCopy())
            {
                return;
            }

            SetIsCopied(true);
            CalculateLocation();
        }

        public void AfterCopied()
        {
        }

        public void Paste()
        {
            if (!CanCopy())
            {
                return;
            }

            SetIsCopied(false);
        }

        #endregion

        #region ISelectable

        /// <summary>
        /// Not virtual and always true; MultiSelect consults the overridable CanBeMultiSelected
        /// instead.
        /// </summary>
        public bool CanBeMultSelected()
        {
            return true;
        }

        public void Select()
        {
            if (!CanBeSelected())
            {
                return;
            }

            if (IsSelected)
            {
                return;
            }

            IsSelected = true;
            OnSelected();
        }

        public void CancelSelect()
        {
            // Single selection is cleared first. The multi-select flag is cleared only when the
            // object was not singly selected, so an object with both flags needs two calls.
            if (!IsSelected)
            {
                if (!IsMultiSelected)
                {
                    return;
                }

                IsMultiSelected = false;
                OnMultiSelected();
                return;
            }

            IsSelected = false;
            OnSelected();
        }

        public void MultiSelect()
        {
            if (!CanBeMultiSelected())
            {
                return;
            }

            if (IsMultiSelected)
            {
                return;
            }

            IsMultiSelected = true;
            OnMultiSelected();
        }

        #endregion

        #region IDragable

        public void Drag()
        {
        }

        #endregion

        #region IErasable

        public void Erase()
        {
        }

        public virtual bool CanBeSelected()
        {
            return true;
        }

        public virtual bool CanBeMultiSelected()
        {
            return true;
        }

        public virtual bool CanDrag()
        {
            return true;
        }

        public virtual bool CanBeErased()
        {
            return true;
        }

        public virtual bool CanBePutIn()
        {
            return true;
        }


        public bool CanBecovered()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Builds a new object through ObjectManager from this object's source id and data string,
        /// then marks it copied. Returns null when copying is disallowed or the created object is
        /// not an EditObject.
        /// </summary>
        public EditObject Copy()
        {
            if (!CanCopy())
            {
                return null;
            }

            var gameBlock = ObjectManager.GetInstance()
                                         .CreateObject(GetSrcId(), GetDataString()) as
                                EditObject;
            if (gameBlock == null)
            {
                return null;
            }
            gameBlock.Copied();

            return gameBlock;
        }


        int ICopyable.GetSrcId()
        {
            return GetSrcId();
        }

        string ICopyable.GetDataString()
        {
            return GetDataString();
        }

        /// <summary>
        /// The explicit IDragable members forward to the base or class implementations, so callers
        /// using the interface reach the same logic.
        /// </summary>
        void IDragable.Lift()
        {
            base.Lift();
        }

        void IDragable.Locate()
        {
            base.Locate();
        }
        
        void IDragable.SetPosition(float x, float y)
        {
            SetPosition(x, y);
        }

        Vector3 IDragable.GetPosition()
        {
            return GetPosition();
        }

        Vector3 IDragable.GetCenterPoint()
        {
            return GetCenterPoint();
        }

        Vector3 IDragable.GetSize()
        {
            return GetSize();
        }

        System.Collections.Generic.List<Vector2> IDragable.GetLocationRelativeCenter()
        {
            return GetLocationRelativeCenter();
        }

        bool IDragable.IsLocated => IsLocated;
        Vector3 IDragable.GetCenterOffset()
        {
            return GetCenterOffset();
        }
        
        int IEditable.GetId()
        {
            return GetId();
        }
    }
}
