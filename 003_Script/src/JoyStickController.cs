/*
 * Polls joystick 1 each frame and raises controller events: button 2 pressed raises attack, and
 * button 0 pressed or released raises jump press or release.
 */
using System;
using Script.Interfaces;
using UnityEngine;

public class JoyStickController : MonoBehaviour, IPlayerController
{
    public event Action PressJumpEvent;
    public event Action ReleaseJumpEvent;
    public event Action PressAttackEvent;
    public event Action ReleaseAttackEvent;
    public int GetControlMode()
    {
        return 3;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Joystick1Button2))
        {
            DispatchEvent(PressAttackEvent);
        }

        if (Input.GetKeyDown(KeyCode.Joystick1Button0))
        {
            DispatchEvent(PressJumpEvent);
        }

        if (Input.GetKeyUp(KeyCode.Joystick1Button0))
        {
            DispatchEvent(ReleaseJumpEvent);
        }
    }
    /// <summary>
    /// Skips the call when no handler is subscribed, since invoking a null delegate would throw.
    /// </summary>
    private void DispatchEvent(Action eventAction)
    {
        if (eventAction != null)
        {
            eventAction();
        }
    }
}
