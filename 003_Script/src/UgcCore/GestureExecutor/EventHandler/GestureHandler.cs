/*
 * Base component for gesture hooks; ProcessNext returns the public IsProcessNext flag, which
 * starts true, unless a subclass overrides it.
 */
using UnityEngine;

namespace UgcCore.GestureExecutor.EventHandler
{
    public abstract class GestureHandler : MonoBehaviour
    {
        public bool IsProcessNext = true;

        public virtual bool ProcessNext()
        {
            return IsProcessNext;
        }
    }
}
