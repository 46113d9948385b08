/*
 * Timeline scroll view whose drag override only forwards to the standard ScrollRect drag.
 */
using Script.Manager.Level;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Timeline;
using UnityEngine.UI;

public class AnimationPanelTimelineView : ScrollRect
{
    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
    }
}
