// Stand-in for Easy Touch Controls' ETCJoystick (third-party Unity plug-in, global namespace). Called members only:
// onMove and onTouchUp. The joystick works for real from the pointer events of the EventSystem on its own RectTransform:
// while it is held, the axis is the pointer's offset from the rect's centre divided by half the rect's smaller side
// (clamped to length 1), and each Update with a non-zero axis raises onMove with it; releasing it zeroes the axis and
// raises onTouchUp. The knob (thumb, if set) is put at the axis position; its drawing is left out.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ETCJoystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [Serializable] public class OnMoveHandler : UnityEvent<Vector2> { }
    [Serializable] public class OnTouchUpHandler : UnityEvent { }

    public RectTransform thumb;
    public OnMoveHandler onMove = new OnMoveHandler();
    public OnTouchUpHandler onTouchUp = new OnTouchUpHandler();

    public Vector2 axisValue { get; private set; }
    bool m_Held;

    public void OnPointerDown(PointerEventData eventData) { m_Held = true; Track(eventData); }
    public void OnDrag(PointerEventData eventData) { if (m_Held) Track(eventData); }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!m_Held) return;
        m_Held = false;
        SetAxis(Vector2.zero);
        onTouchUp.Invoke();
    }

    void OnDisable() { m_Held = false; SetAxis(Vector2.zero); }

    void Update()
    {
        if (m_Held && axisValue != Vector2.zero) onMove.Invoke(axisValue);
    }

    void Track(PointerEventData eventData)
    {
        var rt = transform as RectTransform;
        if (rt == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out Vector2 local)) return;
        float radius = Mathf.Min(rt.rect.width, rt.rect.height) * 0.5f;
        Vector2 axis = (local - rt.rect.center) / (radius > 0f ? radius : 1f);
        SetAxis(axis.magnitude > 1f ? axis.normalized : axis);
    }

    void SetAxis(Vector2 axis)
    {
        axisValue = axis;
        var rt = transform as RectTransform;
        if (thumb != null && rt != null) thumb.anchoredPosition = axis * Mathf.Min(rt.rect.width, rt.rect.height) * 0.5f;
    }
}
