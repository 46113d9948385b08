/*
 * Touch controller that treats the right half of the screen as jump and the left half as attack,
 * and registers itself with the player control module through Register. Jump reacts on both press
 * and release, while attack fires only on a completed click. Both halves swap their button sprites
 * to the pressed images and back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Script.Events;
using Script.Interfaces;
using Script.Manager.Game;
using Script.Module.Control;

public class FullScreenController : MonoBehaviour, IPlayerController, IPointerDownHandler, IPointerUpHandler,
    IPointerExitHandler, IPointerClickHandler
{
    public Image attack;
    public Image jump;
    public Sprite attackDown;

    private Sprite attackUp;
    public Sprite jumpDown;
    private Sprite jumpUp;
    public event Action PressJumpEvent;
    public event Action ReleaseJumpEvent;
    public event Action PressAttackEvent;
    public event Action ReleaseAttackEvent;

    private bool IsJumpDown;

    private void Awake()
    {
        // The sprites assigned in the scene are kept as the released images that Release restores.
        jumpUp = jump.sprite;
        attackUp = attack.sprite;
    }

    private void Attack()
    {
        attack.sprite = attackDown;
    }

    public void Register()
    {
        GameManager.GetInstance().GetModule<PlayerControlModule>().Register(this);
    }

    private void Jump()
    {
        jump.sprite = jumpDown;
    }

    private void Release()
    {
        attack.sprite = attackUp;
        jump.sprite = jumpUp;
    }

    private void JumpUp()
    {
        IsJumpDown = false;
        ReleaseJumpEvent?.Invoke();
    }

    private void JumpDown()
    {
        IsJumpDown = true;
        Jump();
        PressJumpEvent?.Invoke();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Pressing the right half starts a jump at once. The left half only shows the attack
        // sprite here, because PressAttackEvent waits for OnPointerClick.
        if (eventData.position.x >= Screen.width / 2f)
        {
            JumpDown();
        }
        else
        {
            Attack();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving restores the sprites but raises no release event.
        Release();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Release();
        // pressPosition is where the press began, so a jump started on the right half still ends
        // if the finger slides left before lifting.
        if (eventData.pressPosition.x >= Screen.width / 2f)
        {
            JumpUp();
        }
    }

    public int GetControlMode()
    {
        return 2;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The click position decides the action; a click ending on the right half raises no
        // attack.
        if (eventData.position.x < Screen.width / 2f)
        {
            PressAttackEvent?.Invoke();
        }
    }
}
