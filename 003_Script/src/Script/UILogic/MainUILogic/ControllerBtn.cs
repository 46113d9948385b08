/*
 * Turns on-screen touch input into player movement, attacks and jump/attack events. OnInited
 * registers the component with the player control module, re-runs RefreshButton whenever a level
 * finishes play setup, and wires press and release handlers on the buttons and both joysticks. The
 * left/right buttons and the free joystick only set the _leftDown/_rightDown flags. Update reads
 * those flags every frame and sends a direction to PlayerController.instance, and the release
 * handlers send Vector2.zero once no direction is still held. The directional joystick instead
 * snaps its vector to one of eight directions and adds velocity. Game-state hooks set visibility
 * and pick which control layout and model are shown.
 */
using System;
using System.Collections.Generic;
using Script.Interfaces;
using Script.Manager.Level;
using Script.Module.Control;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.MainUILogic
{
    public class ControllerBtn : MainUI, IPlayerController
    {
        public GameObject model1;
        public GameObject model0;
        public Button AttackBtn;
        public Button JumpBtn;
        public FullScreenController otherPlayerControl;
        /// <summary>
        /// One layout per level mode. Entry i is active only when i equals the integer value of the
        /// current LevelMode.
        /// </summary>
        public List<GameObject> ModeControllerList;
        public Button LeftBtn;
        public Button RightBtn;
        public GameObject FreeAttack;
        public GameObject FreeJumpBtn;
        public ETCJoystick FreeJoy;
        public ETCJoystick Joystick;
        public GameObject PlaneAttack;
        /// <summary>
        /// Held-direction flags shared by the button handlers, the free joystick handlers and
        /// Update, which turns them into continuous movement.
        /// </summary>
        private bool _leftDown;
        private bool _rightDown;

        public event Action PressJumpEvent;
        public event Action ReleaseJumpEvent;
        public event Action PressAttackEvent;
        public event Action ReleaseAttackEvent;

        protected override void OnInited()
        {
            base.OnInited();
            _gameManager.GetModule<PlayerControlModule>().Register(this);
            // RefreshButton runs each time a level finishes play initialisation, so the shown
            // layout follows that level's mode.
            LevelManager.GetInstance().LevelPlayInitedEvent += RefreshButton;
            UIEventTrigger.Get(AttackBtn.gameObject).onDown += OnAttackDown;
            UIEventTrigger.Get(JumpBtn.gameObject).onDown += OnJumpDown;
            UIEventTrigger.Get(JumpBtn.gameObject).onUp += OnJumpUp;
            UIEventTrigger.Get(FreeJumpBtn).onDown += OnFreeJumpDown;
            UIEventTrigger.Get(FreeJumpBtn).onUp += OnFreeJumpUp;
            // FreeAttack and PlaneAttack share the same handlers, so either one starts the attack
            // on press and stops it on release.
            UIEventTrigger.Get(FreeAttack).onDown += OnPlaneAttackDown;
            UIEventTrigger.Get(FreeAttack).onUp += OnPlaneAttackUp;
            // Moving this object to the first sibling makes Unity draw it behind the other
            // children of its parent.
            GetComponent<RectTransform>().SetAsFirstSibling();
            otherPlayerControl.Register();
            Joystick.onMove.AddListener(OnJoyStickMove);
            UIEventTrigger.Get(PlaneAttack).onDown += OnPlaneAttackDown;
            UIEventTrigger.Get(PlaneAttack).onUp += OnPlaneAttackUp;
            UIEventTrigger.Get(LeftBtn.gameObject).onDown += OnMoveLeft;
            UIEventTrigger.Get(RightBtn.gameObject).onDown += OnMoveRight;
            UIEventTrigger.Get(LeftBtn.gameObject).onUp += OnMoveLeftEnd;
            UIEventTrigger.Get(RightBtn.gameObject).onUp += OnMoveRightEnd;
            FreeJoy.onMove.AddListener(OnFreeJoyStickMove);
            FreeJoy.onTouchUp.AddListener(OnFreeJoyStickMoveEnd);
        }

        /// <summary>
        /// Releasing the free joystick clears both flags and stops the character at once.
        /// </summary>
        private void OnFreeJoyStickMoveEnd()
        {
            _leftDown = false;
            _rightDown = false;
            PlayerController.instance.MoveCharacterByDirection(Vector2.zero);
        }

        private void OnFreeJoyStickMove(Vector2 direction)
        {
            // Only the sign of x matters. When x is 0, both flags clear and Update sends nothing.
            _leftDown = direction.x < 0f;
            _rightDown = direction.x > 0f;
        }

        private void RefreshButton()
        {
            LevelMode levelMode = LevelManager.GetInstance().GetLevelMode();
            for (int i = 0; i < ModeControllerList.Count; i++)
            {
                // With mode value 1 and three entries, only entry 1 is active. A mode value
                // outside the list's range leaves every entry inactive.
                ModeControllerList[i].SetActive(i == (int)levelMode);
            }
        }

        private void OnFreeJumpUp(GameObject obj)
        {
            PlayerController.instance.OnTouchUp();
        }

        private void OnFreeJumpDown(GameObject obj)
        {
            PlayerController.instance.OnTouchDown();
        }

        private void OnMoveRightEnd(GameObject obj)
        {
            _rightDown = false;
            // Releasing right stops the character only if left is not still held, so moving a
            // finger from one button to the other keeps the character moving.
            if (!_leftDown)
            {
                PlayerController.instance.MoveCharacterByDirection(Vector2.zero);
            }
        }

        private void OnMoveLeftEnd(GameObject obj)
        {
            _leftDown = false;
            if (!_rightDown)
            {
                PlayerController.instance.MoveCharacterByDirection(Vector2.zero);
            }
        }

        private void OnMoveRight(GameObject obj)
        {
            _rightDown = true;
        }

        private void OnMoveLeft(GameObject obj)
        {
            _leftDown = true;
        }

        private void Update()
        {
            // Both flags can be true at once; right is then sent first and left second in the same
            // frame.
            if (_rightDown)
            {
                PlayerController.instance.MoveCharacterByDirection(Vector2.right);
            }
            if (_leftDown)
            {
                PlayerController.instance.MoveCharacterByDirection(Vector2.left);
            }
        }

        private void OnPlaneAttackUp(GameObject obj)
        {
            // Release raises ReleaseAttackEvent before stopping the attack, while press
            // (OnPlaneAttackDown) raises no event.
            ReleaseAttackEvent?.Invoke();
            PlayerController.instance.StopAttack();
        }

        private void OnPlaneAttackDown(GameObject obj)
        {
            PlayerController.instance.StartAttack();
        }

        private void OnJoyStickMove(Vector2 dir)
        {
            // Angle in degrees within (-180, 180], measured counterclockwise from +x. A zero
            // vector gives 0 and so maps to right.
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            // Right is the default for -22.5 <= angle < 22.5. Each branch is a 45-degree sector
            // centred on a compass direction. For example, dir (1,1) gives 45, which falls in
            // [22.5, 67.5) and yields (1,1). Diagonals are not normalised, so their length is
            // about 1.41.
            Vector2 direction = Vector2.right;
            if (angle < 67.5f && angle >= 22.5f)
            {
                direction = Vector2.right + Vector2.up;
            }
            else if (angle >= 67.5f && angle < 112.5f)
            {
                direction = Vector2.up;
            }
            else if (angle >= 112.5f && angle < 157.5f)
            {
                direction = Vector2.up + Vector2.left;
            }
            else if (angle >= 157.5f || angle < -157.5f)
            {
                direction = Vector2.left;
            }
            else if (angle >= -157.5f && angle < -112.5f)
            {
                direction = Vector2.left + Vector2.down;
            }
            else if (angle >= -112.5f && angle < -67.5f)
            {
                direction = Vector2.down;
            }
            else if (angle >= -67.5f && angle < -22.5f)
            {
                direction = Vector2.down + Vector2.right;
            }
            PlayerController.instance.AddVelocityByDirection(direction);
        }

        protected override void OnEditState()
        {
            base.Visible = false;
        }

        private void OnJumpUp(GameObject obj)
        {
            ReleaseJumpEvent?.Invoke();
        }

        private void OnJumpDown(GameObject obj)
        {
            PressJumpEvent?.Invoke();
        }

        private void OnAttackDown(GameObject obj)
        {
            PressAttackEvent?.Invoke();
        }

        /// <summary>
        /// Edit-play shows the controls and reapplies both the model choice and the per-level
        /// layout. Plain play (OnPlayState) reapplies only the model.
        /// </summary>
        protected override void OnEditPlayState()
        {
            base.Visible = true;
            Refresh();
            RefreshButton();
        }

        public void Refresh()
        {
            // Mode 1 shows model1; any other mode value shows model0.
            if (_gameManager.GetModule<PlayerControlModule>().GetCurrentMode() == 1)
            {
                model1.SetActive(true);
                model0.SetActive(false);
                return;
            }
            model1.SetActive(false);
            model0.SetActive(true);
        }

        protected override void OnPlayState()
        {
            base.Visible = true;
            Refresh();
        }

        /// <summary>
        /// Always reports control mode 1.
        /// </summary>
        public int GetControlMode()
        {
            return 1;
        }
    }
}
