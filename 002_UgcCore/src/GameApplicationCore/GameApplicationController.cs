/*
 * MonoBehaviour host created by GameApplication. It drives the static Timer with unscaled frame
 * time on Update and the fixed time step on FixedUpdate. It also forwards quit, pause and focus
 * messages to GameApplication.CurrentApplication and runs coroutines through explicitly
 * implemented ICoroutineExecutor methods.
 */
using System.Collections;
using UgcCore.Interfaces;
using UgcCore.TimerCore;
using UnityEngine;

namespace UgcCore.GameApplicationCore
{
    [DisallowMultipleComponent]
    internal class GameApplicationController : MonoBehaviour, ICoroutineExecutor
    {
        private void Update()
        {
            // Unscaled time keeps Timer update callbacks advancing even when Time.timeScale is
            // zero.
            Timer.OnUpdate(Time.unscaledDeltaTime);
        }

        private void FixedUpdate()
        {
            Timer.OnFixedUpdate(Time.fixedDeltaTime);
        }

        private void OnApplicationQuit()
        {
            GameApplication.CurrentApplication.QuitApplication();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            GameApplication.CurrentApplication.PauseApplication(pauseStatus);
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            GameApplication.CurrentApplication.FocusApplication(hasFocus);
        }

        Coroutine ICoroutineExecutor.StartCoroutine(IEnumerator coroutine)
        {
            return base.StartCoroutine(coroutine);
        }

        void ICoroutineExecutor.StopCoroutine(Coroutine coroutine)
        {
            base.StopCoroutine(coroutine);
        }
    }
}
