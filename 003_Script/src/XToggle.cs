using UnityEngine;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;

/// <summary>
/// Toggle that, after the base click handling flips isOn, reports the id given by SetPageId to
/// OnClick.
/// </summary>
public class XToggle : Toggle
{
    public Action<int> OnClick;


    /// <summary>
    /// Stays 0 until SetPageId is called.
    /// </summary>
    private int Id;


    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        OnClick?.Invoke(Id);
    }

    public void SetPageId(int id)
    {
        Id = id;
    }
    public void SetIsOn(bool _isOn)
    {
        isOn = _isOn;
    }
}
