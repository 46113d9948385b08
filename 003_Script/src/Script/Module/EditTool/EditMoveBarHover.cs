/*
 * Hover handler that raises HoverExitEvent when a hover ends, after the base handler has processed
 * the exit.
 */
using System;
using Script.Manager.Config;
using Script.Manager.Game;
using UgcCore;
using UgcCore.Define;
using UgcCore.GestureExecutor.EventHandler;
using UnityEngine;


namespace Script.Module.EditTool
{
    public class EditMoveBarHover : FingerHoverHandler
    {
        public event Action HoverExitEvent;
        public override void OnHover(HoverPhase phase, Vector2 position)
        {
            base.OnHover(phase, position);
            if(phase == HoverPhase.Exit)
                HoverExitEvent?.Invoke();
        }
    }
}
