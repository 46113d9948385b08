/*
 * Slider that republishes pointer down, pointer up, drag, begin drag and end drag as serialized
 * UnityEvents that carry the PointerEventData.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class XSlider : Slider, IBeginDragHandler, IEndDragHandler
{
    [Serializable]
    public class XSliderEvent : UnityEvent<PointerEventData>
    { }
    public XSliderEvent onPointerUp = new XSliderEvent();
    public XSliderEvent onPointerDown = new XSliderEvent();

    public XSliderEvent onBeginDrag = new XSliderEvent();
    public XSliderEvent onEndDrag = new XSliderEvent();
    public XSliderEvent onDrag = new XSliderEvent();
    public override void OnPointerDown(PointerEventData eventData)
    {
        // The base call runs first, so listeners see the value already moved to the press point.
        base.OnPointerDown(eventData);

        if (onPointerDown != null)
        {
            onPointerDown.Invoke(eventData);
        }
    }

    /// <summary>
    /// Begin and end drag are interfaces added here with no base handler, so these methods only
    /// forward the event.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (onBeginDrag != null)
        {
            onBeginDrag.Invoke(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (onEndDrag != null)
        {
            onEndDrag.Invoke(eventData);
        }
    }
    public override void OnDrag(PointerEventData eventData)
    {
        // The base call updates the value from the pointer before onDrag listeners run.
        base.OnDrag(eventData);

        if (onDrag != null)
        {
            onDrag.Invoke(eventData);
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        // The base call ends the press before onPointerUp listeners are told.
        base.OnPointerUp(eventData);
        if (onPointerUp != null)
        {
            onPointerUp.Invoke(eventData);
        }
    }
}
