// Stand-in for the Unity engine (UnityEngine.EventSystems): the EventSystem, pointer events, raycast results, the
// handler interfaces and ExecuteEvents. The StandaloneInputModule turns the mouse state of Input (fed by the host) into
// pointer down/up/click/drag events on the UI element under the pointer, found by the canvases' GraphicRaycasters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Each Process call raycasts the mouse or first touch position, sends exit and enter events
    /// along the hierarchy, and keeps press, drag and click state on one shared PointerEventData.
    /// It dispatches through ExecuteEvents, which finds enabled handler components on a GameObject
    /// or its nearest ancestor. Selection changes go through the EventSystem that owns the module.
    /// </summary>
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class AbstractEventData
    {
        public bool used { get; private set; }
        public void Use() { used = true; }
        public void Reset() { used = false; }
    }
    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem != null ? eventSystem.GetComponent<BaseInputModule>() : null; }
        public BaseInputModule currentInputModule { get; }
        public GameObject selectedObject { get { return EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null; } set { EventSystem.current?.SetSelectedGameObject(value); } }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public enum FramePressState { Pressed, Released, PressedAndReleased, NotChanged }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject lastPress { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered { get; } = new List<GameObject>();
        /// <summary>
        /// Both event cameras are always null in this stub, where Unity gives the event camera of
        /// the raycaster module behind the current or press hit.
        /// </summary>
        public Camera enterEventCamera { get { return null; } }
        public Camera pressEventCamera { get { return null; } }
        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module { get; set; }
        public float distance { get; set; }
        public float index { get; set; }
        public int depth { get; set; }
        public int sortingLayer { get; set; }
        public int sortingOrder { get; set; }
        public Vector3 worldPosition { get; set; }
        public Vector3 worldNormal { get; set; }
        public Vector2 screenPosition { get; set; }
        public bool isValid { get { return gameObject != null; } }
        public void Clear() { this = new RaycastResult(); }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        // The messages that UI classes override; the frame loop calls the most derived one.
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        /// <summary>The raycasters that exist, in the order they were added (the event system asks the live ones).</summary>
        internal static readonly List<BaseRaycaster> s_All = new List<BaseRaycaster>();
        internal override void OnAdded() { s_All.Add(this); base.OnAdded(); }
        internal override void OnDestroyed() { s_All.Remove(this); base.OnDestroyed(); }
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public virtual Camera eventCamera { get { return null; } }
        public virtual int sortOrderPriority { get { return int.MinValue; } }
    }
    public class PhysicsRaycaster : BaseRaycaster
    {
        /// <summary>
        /// Empty in this stub, so no 3D collider is ever hit, unlike Unity, which casts a physics
        /// ray from its event camera.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        public abstract void Process();
    }

    /// <summary>Turns the host's mouse (left or right button) and touch input into pointer events, as Unity's standalone module does.</summary>
    public class StandaloneInputModule : BaseInputModule
    {
        PointerEventData m_Pointer;
        Vector2 m_LastPosition;
        /// <summary>
        /// Never read in this stub; in Unity it keeps the module active even without mouse or touch
        /// input.
        /// </summary>
        public bool forceModuleActive { get; set; }

        public override void Process()
        {
            EventSystem es = GetComponent<EventSystem>();
            if (es == null) return;
            Vector2 pos = Input.mousePosition;
            if (m_Pointer == null) m_Pointer = new PointerEventData(es) { pointerId = -1 };
            PointerEventData p = m_Pointer;
            p.delta = pos - m_LastPosition; m_LastPosition = pos;
            p.position = pos;
            // a finger stands for the left button, as the module processes touches first
            int button = Input.GetMouseButton(1) || Input.GetMouseButtonUp(1) ? 1 : 0;
            bool touched = Input.touchCount > 0, down = Input.GetMouseButtonDown(button), held = Input.GetMouseButton(button), up = Input.GetMouseButtonUp(button);
            if (touched) { TouchPhase phase = Input.GetTouch(0).phase; down |= phase == TouchPhase.Began; up |= phase == TouchPhase.Ended; held |= !up; }
            var hits = new List<RaycastResult>();
            es.RaycastAll(p, hits);
            RaycastResult top = hits.FirstOrDefault();
            p.pointerCurrentRaycast = top;
            GameObject over = top.gameObject;

            if (p.pointerEnter != over)
            {
                // exit and enter go to each object of the chains below the parent both share, as Unity sends them
                Transform left = p.pointerEnter != null ? p.pointerEnter.transform : null, shared = left;
                while (shared != null && (over == null || !over.transform.IsChildOf(shared))) shared = shared.parent;
                for (Transform t = left; t != null && t != shared; t = t.parent) ExecuteEvents.Execute(t.gameObject, p, ExecuteEvents.pointerExitHandler);
                p.pointerEnter = over;
                for (Transform t = over != null ? over.transform : null; t != null && t != shared; t = t.parent) ExecuteEvents.Execute(t.gameObject, p, ExecuteEvents.pointerEnterHandler);
            }

            if (down)
            {
                p.button = (PointerEventData.InputButton)button;
                p.eligibleForClick = true; p.pressPosition = pos; p.pointerPressRaycast = top; p.dragging = false;
                GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.pointerDownHandler);
                if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                GameObject selectable = ExecuteEvents.GetEventHandler<ISelectHandler>(over);
                es.SetSelectedGameObject(selectable, p);
                p.pointerPress = pressed; p.rawPointerPress = over;
                p.clickTime = Time.unscaledTime;
                p.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
                if (p.pointerDrag != null) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.initializePotentialDrag);
            }
            // Dragging starts on any movement here, unlike Unity, which waits until the pointer
            // has moved past pixelDragThreshold when useDragThreshold is set, so neither setting
            // has any effect in this stub.
            if (held && !down && p.pointerDrag != null && p.delta.sqrMagnitude > 0f)
            {
                if (!p.dragging) { ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.beginDragHandler); p.dragging = true; p.eligibleForClick = false; }
                ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.dragHandler);
            }
            if (up)
            {
                ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
                GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (p.pointerPress != null && p.pointerPress == clickHandler && p.eligibleForClick)
                {
                    // clickCount only ever grows in this stub, while Unity restarts it at one when
                    // presses come more than 0.3 seconds apart.
                    p.clickCount++;
                    ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerClickHandler);
                }
                else if (p.dragging && over != null) ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.dropHandler);
                if (p.dragging && p.pointerDrag != null) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.endDragHandler);
                p.eligibleForClick = false; p.pointerPress = null; p.rawPointerPress = null; p.dragging = false; p.pointerDrag = null;
            }
            if (Input.mouseScrollDelta.sqrMagnitude > 0f && over != null)
            {
                p.scrollDelta = Input.mouseScrollDelta;
                ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.scrollHandler);
            }
            if (es.currentSelectedGameObject != null)
                ExecuteEvents.Execute(es.currentSelectedGameObject, new BaseEventData(es), ExecuteEvents.updateSelectedHandler);
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        /// <summary>
        /// The setter ignores its value in this stub, while in Unity it makes the given system the
        /// current one.
        /// </summary>
        public static EventSystem current { get { return s_Systems.FirstOrDefault(e => e != null && e.isActiveAndEnabled); } set { } }
        GameObject m_Selected;
        public bool sendNavigationEvents { get; set; } = true;
        public int pixelDragThreshold { get; set; } = 10;
        public GameObject firstSelectedGameObject { get; set; }
        public GameObject currentSelectedGameObject { get { return m_Selected; } }
        public bool alreadySelecting { get; private set; }
        internal override void OnAdded() { s_Systems.Add(this); base.OnAdded(); }
        internal override void OnDestroyed() { s_Systems.Remove(this); base.OnDestroyed(); }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting || selected == m_Selected) return;
            alreadySelecting = true;
            if (m_Selected != null) ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.deselectHandler);
            m_Selected = selected;
            if (m_Selected != null) ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.selectHandler);
            alreadySelecting = false;
        }

        /// <summary>All canvases' raycasters, front-most hit first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster r in BaseRaycaster.s_All.ToList()) if (r != null && r.gameObject.activeInHierarchy) r.Raycast(eventData, raycastResults);
            // Only sortingOrder, then depth, decide the order here, while Unity's comparer also
            // weighs the raycasters' cameras, their sort priorities, the sorting layer, the
            // distance and the index.
            raycastResults.Sort((a, b) => b.sortingOrder != a.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
        }
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        public bool IsPointerOverGameObject(int pointerId)
        {
            var hits = new List<RaycastResult>();
            Vector2 position = Input.mousePosition;
            foreach (Touch t in Input.touches) if (t.fingerId == pointerId) position = t.position;
            RaycastAll(new PointerEventData(this) { position = position }, hits);
            return hits.Count > 0;
        }

        internal static void TickAll()
        {
            EventSystem es = current;
            if (es == null) return;
            foreach (BaseInputModule m in es.GetComponents<BaseInputModule>())
                if (m.isActiveAndEnabled) m.Process();
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, e) => h.OnPointerExit((PointerEventData)e);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, e) => h.OnInitializePotentialDrag((PointerEventData)e);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag((PointerEventData)e);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);
        public static EventFunction<IDropHandler> dropHandler { get; } = (h, e) => h.OnDrop((PointerEventData)e);
        public static EventFunction<IScrollHandler> scrollHandler { get; } = (h, e) => h.OnScroll((PointerEventData)e);
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, e) => h.OnSelect(e);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, e) => h.OnDeselect(e);
        public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get; } = (h, e) => h.OnUpdateSelected(e);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, e) => h.OnSubmit(e);

        static IEnumerable<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            return target.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>();
        }
        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return go != null && go.activeInHierarchy && Handlers<T>(go).Any(); }
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var handlers = Handlers<T>(target).ToList();
            foreach (T h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler == null) return null;
            Execute(handler, eventData, callbackFunction);
            return handler;
        }
    }

    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7, UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16 }
    /// <summary>
    /// Unlike Unity's EventTrigger, this one implements only the pointer, drag and drop handlers,
    /// so entries for Scroll, Select, Deselect, UpdateSelected, Move, InitializePotentialDrag,
    /// Submit or Cancel never fire.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
    {
        [Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers { get; set; } = new List<Entry>();
        void Fire(EventTriggerType id, BaseEventData e) { foreach (Entry en in triggers.Where(x => x.eventID == id).ToList()) en.callback.Invoke(e); }
        public virtual void OnPointerEnter(PointerEventData e) { Fire(EventTriggerType.PointerEnter, e); }
        public virtual void OnPointerExit(PointerEventData e) { Fire(EventTriggerType.PointerExit, e); }
        public virtual void OnPointerDown(PointerEventData e) { Fire(EventTriggerType.PointerDown, e); }
        public virtual void OnPointerUp(PointerEventData e) { Fire(EventTriggerType.PointerUp, e); }
        public virtual void OnPointerClick(PointerEventData e) { Fire(EventTriggerType.PointerClick, e); }
        public virtual void OnBeginDrag(PointerEventData e) { Fire(EventTriggerType.BeginDrag, e); }
        public virtual void OnDrag(PointerEventData e) { Fire(EventTriggerType.Drag, e); }
        public virtual void OnEndDrag(PointerEventData e) { Fire(EventTriggerType.EndDrag, e); }
        public virtual void OnDrop(PointerEventData e) { Fire(EventTriggerType.Drop, e); }
    }
}
