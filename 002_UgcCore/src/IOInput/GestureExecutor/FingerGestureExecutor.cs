/*
 * Wires a gesture library to a game object and forwards its recognized gestures and finger events
 * to a swappable IGestureHandler, while screening out touches that land on the UI canvas. BindTo
 * must run first: it adds and tunes the recognizers and detectors, gives them all one
 * ScreenRaycaster built on the app camera, and installs TouchFilter as the library-wide touch
 * filter. Start and Stop then attach and detach the handler methods, and UpdateGestureHandler
 * supplies the target, which must be set before any event arrives. TouchFilter and the handlers
 * share _lastTouchUI: once touch 0 begins over UI, the gesture and finger handlers drop their
 * events until a hover event clears the flag.
 */
using System;
using System.Collections.Generic;
using UgcCore.GameApplicationCore;
using UgcCore.GestureExecutor;
using UgcCore.GestureExecutor.Finger_Event_Detectors;
using UgcCore.GestureExecutor.Gesture_Recognizers;
using UgcCore.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Base = UgcCore.GestureExecutor.Base;
using Components = UgcCore.GestureExecutor.Components;

namespace UgcCore.IOInput.GestureExecutor
{
    internal class FingerGestureExecutor : GameApplicationManager, IGestureExecutor, IIOInputExecutor
    {
        /// <summary>
        /// Reused by every TouchFilter call and cleared before each raycast, so no new list is
        /// allocated per touch.
        /// </summary>
        private readonly List<RaycastResult> _raycastResult = new List<RaycastResult>();
        private IGestureHandler _gestureHandler;
        private EventSystem _eventSystem;
        private GraphicRaycaster _graphicRaycaster;
        private TapRecognizer _tapRecognizer;
        private DragRecognizer _dragRecognizer;
        private DragRecognizer _twoFingerDragRecognizer;
        private LongPressRecognizer _longPressRecognizer;
        private FingerUpDetector _fingerUpDetector;
        private FingerDownDetector _fingerDownDetector;
        private FingerHoverDetector _fingerHoverDetector;
        /// <summary>
        /// Created once in BindTo and overwritten with touch 0's position on each filter call, so
        /// it is shared state in the same way as the result list.
        /// </summary>
        private PointerEventData _eventData;
        /// <summary>
        /// True when touch 0 began over a UI object. It is set only in TouchFilter on the Began
        /// phase and cleared only by OnFingerHover; while it is true, the handlers below return
        /// without calling the gesture handler.
        /// </summary>
        private bool _lastTouchUI;

        public FingerGestureExecutor() : base(null)
        {
        }

        /// <summary>
        /// Must run before Start, because Start subscribes to the components created here, and it
        /// needs _gameApplication to already provide the UI canvas and the camera.
        /// </summary>
        public void BindTo(GameObject ioGameObject)
        {
            _eventSystem      = _gameApplication.AppUiCanvas.GetEventSystem();
            _eventData        = new PointerEventData(_eventSystem);
            _graphicRaycaster = _gameApplication.AppUiCanvas.GetGraphicRaycaster();

            ioGameObject.AddComponent<FingerGestures>().makePersistent = false;
            // GetComponent returns null when no FingerClusterManager is on the object, so this
            // line needs one to be present once the FingerGestures component has been added.
            ioGameObject.GetComponent<Components.FingerClusterManager>().TimeTolerance = 0;
            _tapRecognizer           = ioGameObject.AddComponent<TapRecognizer>();
            _dragRecognizer          = ioGameObject.AddComponent<DragRecognizer>();
            // A second DragRecognizer on the same object; the settings below make it require two
            // fingers, while _dragRecognizer allows up to two simultaneous drags.
            _twoFingerDragRecognizer = ioGameObject.AddComponent<DragRecognizer>();
            _fingerDownDetector      = ioGameObject.AddComponent<FingerDownDetector>();
            _fingerHoverDetector     = ioGameObject.AddComponent<FingerHoverDetector>();
            _longPressRecognizer     = ioGameObject.AddComponent<LongPressRecognizer>();
            _fingerUpDetector        = ioGameObject.AddComponent<FingerUpDetector>();
            var raycaster = ioGameObject.AddComponent<Components.ScreenRaycaster>();
            raycaster.Cameras = new Camera[] { _gameApplication.AppCamera.GetCamera() };

            _dragRecognizer.MaxSimultaneousGestures = 2;
            _dragRecognizer.IsExclusive = true;
            _dragRecognizer.MoveTolerance = 0f;
            _dragRecognizer.SendMessageToSelection = Base.GestureRecognizer.SelectionType.None;

            _twoFingerDragRecognizer.RequiredFingerCount    = 2;
            _twoFingerDragRecognizer.IsExclusive            = true;
            _twoFingerDragRecognizer.MoveTolerance          = 0;
            _twoFingerDragRecognizer.SendMessageToSelection = Base.GestureRecognizer.SelectionType.None;

            _tapRecognizer.SendMessageToSelection = Base.GestureRecognizer.SelectionType.None;
            _tapRecognizer.RequiredFingerCount    = 1;
            _tapRecognizer.MoveTolerance          = 0.02f;

            _longPressRecognizer.Duration      = 0.1f;
            _longPressRecognizer.MoveTolerance = 0f;

            // Every recognizer and detector gets the one raycaster created above, so all of them
            // raycast through the same app camera.
            _tapRecognizer.Raycaster     = raycaster;
            _dragRecognizer.Raycaster    = raycaster;
            _longPressRecognizer.Raycaster = raycaster;
            _twoFingerDragRecognizer.Raycaster = raycaster;

            _fingerDownDetector.Raycaster  = raycaster;
            _fingerUpDetector.Raycaster    = raycaster;
            _fingerHoverDetector.Raycaster = raycaster;


            // Replaces the library-wide filter with TouchFilter; WheelScrollRecognizer also calls
            // this filter, so it gates scroll input as well.
            FingerGestures.GlobalTouchFilter = TouchFilter;
        }

        /// <summary>
        /// Reads touch 0 rather than its arguments. With no touch it rejects; otherwise it accepts
        /// only when the canvas GraphicRaycaster hits nothing at that point. Example: a touch
        /// beginning on a button yields at least one result, so the filter returns false and sets
        /// _lastTouchUI; the same touch over open scene returns true.
        /// </summary>
        private bool TouchFilter(int fingerindex, Vector2 position)
        {
            if (Input.touchCount <= 0)
            {
                return false;
            }
            _eventData.pressPosition = Input.GetTouch(0).position;
            _eventData.position      = Input.GetTouch(0).position;

            _raycastResult.Clear();
            _graphicRaycaster.Raycast(_eventData, _raycastResult);
            // The UI flag is refreshed only when touch 0 begins, so the value holds for the rest
            // of that touch.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                _lastTouchUI = EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
            }
            return _raycastResult.Count == 0;
        }

        private void OnFingerHover(FingerHoverEvent fingerHoverEvent)
        {
            // A hover event after a UI touch only clears the flag, so that hover is dropped and
            // later events are forwarded again.
            if (_lastTouchUI)
            {
                _lastTouchUI = false;
                return;
            }
            // Phase None keeps Empty and is still forwarded; any phase not listed throws.
            var phase = Define.HoverPhase.Empty;
            switch (fingerHoverEvent.Phase)
            {
                case FingerHoverPhase.Enter:
                    phase = Define.HoverPhase.Enter;
                    break;
                case FingerHoverPhase.Exit:
                    phase = Define.HoverPhase.Exit;
                    break;
                case FingerHoverPhase.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            _gestureHandler.OnHover(phase, fingerHoverEvent.Selection, fingerHoverEvent.Position);
        }

        private void OnFingerDown(FingerDownEvent fingerDownEvent)
        {
        
            if (_lastTouchUI)
            {
                return;
            }
            _gestureHandler.OnDown(fingerDownEvent.Position, fingerDownEvent.Finger.Index, fingerDownEvent.Selection);
        }

        private void OnFingerUp(FingerUpEvent fingerUpEvent)
        {
            if (_lastTouchUI)
            {
                return;
            }
            _gestureHandler.OnUp(fingerUpEvent.Position, fingerUpEvent.Finger.Index, fingerUpEvent.Selection);
        }

        private void OnDrag(DragGesture gesture)
        {
            if (_lastTouchUI)
            {
                return;
            }
            // Only the first finger's index is passed, even though this recognizer can track up to
            // two simultaneous drags.
            _gestureHandler.OnDrag(GetPhase(gesture.Phase), gesture.Fingers[0].Index, gesture.Selection, gesture.StartPosition, gesture.Position, gesture.TotalMove);
        }

        private void OnTwoFingers(DragGesture gesture)
        {
            if (_lastTouchUI)
            {
                return;
            }
            _gestureHandler.OnTwoFingers(GetPhase(gesture.Phase), gesture.StartPosition, gesture.Position, gesture.TotalMove);
        }

        private void OnTap(TapGesture gesture)
        {
            if (_lastTouchUI)
            {
                return;
            }
            _gestureHandler.OnTap(gesture.Position, gesture.Selection);
        }

        private void OnSwipe(SwipeGesture gesture)
        {
            if (_lastTouchUI)
            {
                return;
            }
            _gestureHandler.OnSwipe(gesture.StartPosition, (Define.SwipeDirection)gesture.Direction);
        }

        private void OnPinch(PinchGesture eventdata)
        {
            if (_lastTouchUI)
            {
                return;
            }
            // A positive delta is sent as ZoomIn and zero or negative as ZoomOut.
            var pinchDirection = eventdata.Delta > 0 ? Define.PinchDirection.ZoomIn : Define.PinchDirection.ZoomOut;
            _gestureHandler.OnPinch(GetPhase(eventdata.Phase),pinchDirection);
        }

        private void OnTapLongPress(LongPressGesture gesture)
        {
            if (_lastTouchUI)
            {
                return;
            }
            _gestureHandler.OnLongPress(gesture.Position, gesture.Selection, gesture.ElapsedTime);
        }

        /// <summary>
        /// Unlike the other handlers, this one forwards without checking _lastTouchUI.
        /// </summary>
        private void OnWheelScroll(float delta)
        {
            _gestureHandler.OnWheelScroll(delta);
        }

        /// <summary>
        /// Any value other than the three listed falls back to the start phase.
        /// </summary>
        private Define.GesturePhase GetPhase(Base.ContinuousGesturePhase phase)
        {
            switch (phase)
            {
                case Base.ContinuousGesturePhase.Started:
                    return Define.GesturePhase.GesturePhaseStart;
                case Base.ContinuousGesturePhase.Updated:
                    return Define.GesturePhase.GesturePhaseProcess;
                case Base.ContinuousGesturePhase.Ended:
                    return Define.GesturePhase.GesturePhaseEnd;
                default:
                    return Define.GesturePhase.GesturePhaseStart;
            }
        }


        /// <summary>
        /// Can be swapped at any time; every forwarding handler uses it without a null check, so it
        /// must be set before Start lets events through.
        /// </summary>
        public void UpdateGestureHandler(IGestureHandler gestureHandler)
        {
            _gestureHandler = gestureHandler;
        }

        /// <summary>
        /// Each call adds another subscription, so Start and Stop must be paired; calling Start
        /// twice would deliver every event twice.
        /// </summary>
        public void Start()
        {
            _tapRecognizer.OnGesture           += OnTap;
            _dragRecognizer.OnGesture          += OnDrag;
            _longPressRecognizer.OnGesture     += OnTapLongPress;
            _twoFingerDragRecognizer.OnGesture += OnTwoFingers;

            _fingerDownDetector.OnFingerDown  += OnFingerDown;
            _fingerUpDetector.OnFingerUp      += OnFingerUp;
            _fingerHoverDetector.OnFingerHover += OnFingerHover;
        }

        /// <summary>
        /// Removes the same method delegates Start added; removing a delegate that was never added
        /// has no effect.
        /// </summary>
        public void Stop()
        {
            _tapRecognizer.OnGesture           -= OnTap;
            _dragRecognizer.OnGesture          -= OnDrag;
            _longPressRecognizer.OnGesture     -= OnTapLongPress;
            _twoFingerDragRecognizer.OnGesture -= OnTwoFingers;

            _fingerDownDetector.OnFingerDown   -= OnFingerDown;
            _fingerUpDetector.OnFingerUp       -= OnFingerUp;
            _fingerHoverDetector.OnFingerHover -= OnFingerHover;
        }
    }
}
