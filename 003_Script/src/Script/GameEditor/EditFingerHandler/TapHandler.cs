/*
 * Tap handler base implementing ITapHandler with an empty OnTap that subclasses override; only one
 * may sit on a game object.
 */
using UgcCore.GestureExecutor.EventHandler;
using UgcCore.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Script.GameEditor.EditFingerHandler
{
    [DisallowMultipleComponent]
    public class TapHandler : GestureHandler, ITapHandler
    {
        public virtual void OnTap(Vector2 point)
        {

        }
    }
}
