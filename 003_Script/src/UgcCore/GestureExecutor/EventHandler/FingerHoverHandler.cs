/*
 * Hover hook given the hover phase and position; OnHover is empty until overridden.
 */
using UgcCore.Define;
using UnityEngine;

namespace UgcCore.GestureExecutor.EventHandler
{
    public class FingerHoverHandler : GestureHandler
    {
        public virtual void OnHover(HoverPhase phase, Vector2 position)
        {
        }
    }
}
