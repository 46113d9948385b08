/*
 * Starts and stops Unity coroutines; Audio and GameCamera run their load and shake routines
 * through it.
 */
using System.Collections;
using UnityEngine;
#pragma warning disable CS1591


namespace UgcCore.Interfaces
{
    public interface ICoroutineExecutor
    {
        Coroutine StartCoroutine(IEnumerator coroutine);
        void StopCoroutine(Coroutine coroutine);
    }
}
