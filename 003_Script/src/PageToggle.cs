/*
 * A clickable tab that keeps its own on/off flag rather than a Toggle's. It shows the on or off
 * object to match, and reports hover, clicks and value changes together with its numeric id. A
 * click flips isOn through the property, so onValueChangedById and onValueChanged fire before
 * onClick and onClickEvent. OnlyChangeState updates the flag and the visuals without firing any
 * event.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PageToggle : Selectable, IPointerClickHandler, IEventSystemHandler
{
    [Serializable]
    public class ToggleEvent : UnityEvent<bool>
    { }

    [Serializable]
    public class ToggleEventId : UnityEvent<int>
    { }


    [Serializable]
    public class MouseEvent : UnityEvent<PointerEventData, int>
    { }

    public MouseEvent onEnter = new MouseEvent();
    public MouseEvent onExit = new MouseEvent();
    
    public ToggleEvent onValueChanged = new ToggleEvent();
    public ToggleEventId onValueChangedById = new ToggleEventId();
    public ToggleEventId onClickEvent = new ToggleEventId();


    [SerializeField]
    private bool _isOn;

    /// <summary>
    /// This id is passed to every event, so a listener can tell which tab sent it.
    /// </summary>
    public int id;

    public GameObject on;

    public GameObject off;

    public Action<int> onClick;
    public bool isOn
    {
        get
        {
            return _isOn;
        }
        set
        {
            // Events fire only on a real change. Setting the same value still calls Set, which
            // brings the visuals back in line with _isOn.
            if (_isOn != value)
            {
                _isOn = value;
                onValueChangedById.Invoke(id);
                onValueChanged.Invoke(value);
            }
            else
            {
                _isOn = value;
            }
            Set(_isOn);
        }
    }

    /// <summary>
    /// Exactly one of on and off is made active. A null reference is skipped.
    /// </summary>
    private void Set(bool _on)
    {
        if (_on)
        {
            if (on)
            {
                on.SetActive(true);
            }
            if (off)
            {
                off.SetActive(false);
            }
        }
        else
        {
            if (on)
            {
                on.SetActive(false);
            }
            if (off)
            {
                off.SetActive(true);
            }
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        onEnter?.Invoke(eventData, id);
    }
    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        onExit?.Invoke(eventData, id);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Going through the property means value-change events always come before the click
        // events.
        isOn = !isOn;

        onClick?.Invoke(id);
        onClickEvent?.Invoke(id);
    }

    public void OnlyChangeState(bool isOn)
    {
        this._isOn = isOn;
        Set(_isOn);
    }
}
