/*
 * Extends Toggle with a long-press signal. Holding the press for more than one second fires
 * longPress once. Leaving the pressed state after that fires longPressCancel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LongPressToggle : Toggle
{
    public UnityEvent longPress = new UnityEvent();
    public UnityEvent longPressCancel = new UnityEvent();

    private bool isPress = false;
    private bool activeLongPress = false;
    private float lastPressTime;

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        base.DoStateTransition(state, instant);

        // Entering Pressed restarts the timer. Any other state ends the press, and it fires the
        // cancel only if a long press had already been reported.
        if (state == SelectionState.Pressed)
        {
            lastPressTime = Time.time;
            isPress = true;
            activeLongPress = false;
        }
        else
        {
            if (isPress&&activeLongPress)
            {
                longPressCancel?.Invoke();
            }
            isPress = false;
            activeLongPress = false;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Disabling clears both flags without firing longPressCancel.
        isPress = false;
        activeLongPress = false;
    }

    private void Update()
    {
        // Time.time is scaled game time, so a press at 10.0 fires on the first frame after 11.0.
        // activeLongPress limits this to one call per press.
        if (isPress && (Time.time - lastPressTime > 1f) && !activeLongPress)
        {
            longPress?.Invoke();
            activeLongPress = true;
        }
    }
}
