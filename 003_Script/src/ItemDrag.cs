/*
 * Turns a drag on this UI element into vertical offsets in the element's local space. It also
 * signals when the drag ends.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ItemDrag : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    public Action DragEndEvent;
    public Action<float> MoveEvent;

    /// <summary>
    /// This is set once at drag start and never updated. Each MoveEvent value is therefore the
    /// total offset from the start point, not the step since the last event.
    /// </summary>
    Vector2 lastPosition;
    public void OnBeginDrag(PointerEventData eventData)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform,
            eventData.position, eventData.pressEventCamera, out lastPosition);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 p;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform,
            eventData.position, eventData.pressEventCamera, out p);
        // For example, a drag that begins at local y 10 and moves to y 40 sends 30. Dragging back
        // down to y 25 then sends 15.
        MoveEvent?.Invoke((p - lastPosition).y);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        DragEndEvent?.Invoke();
    }
    void Start()
    {

    }

    void Update()
    {

    }
}
