/*
 * A ScrollRect that exposes its drag phases as public callbacks, each invoked after the base
 * handling so listeners see the content already moved by that event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MyScrollRect : ScrollRect
{
    /// <summary>
    /// These are plain Action fields, so assigning with '=' replaces any earlier listener, and a
    /// null field means nothing is called.
    /// </summary>
    public Action OnBeginDragEvent;
    public Action OnDragEvent;
    public Action OnEndDragEvent;

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        OnBeginDragEvent?.Invoke();
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        OnDragEvent?.Invoke();
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        OnEndDragEvent?.Invoke();
    }
}
