/*
 * Declares a game module whose initialisation only runs the base module setup.
 */
using UgcCore.GameApplicationCore;
using UgcCore.TimerCore;
using UnityEngine;

namespace Script.Module.SystemTimer
{
    public class SystemTimerModule : GameModuleBase
    {
        protected override void OnInited()
        {
            base.OnInited();
        }
    }
}
