/*
 * Counts play time for the current level in static state. Init subscribes once to LevelManager's
 * start and quit events. Start resets every counter and hooks a per-frame callback and a
 * fixed-step callback; quit unhooks them. Fixed steps give the step count and simulated time, and
 * frames give the frame count and real elapsed time. The getters return values since the last
 * start and stay frozen after quit.
 */
using Script.Manager.GameAudio;
using Script.Manager.Level.LevelLoader;
using UgcCore;
using UgcCore.StageCore.StageGizmos;
using UgcCore.TimerCore;
using UnityEngine;
using Animator = UnityEngine.Animator;

namespace Script.Manager.Level
{
    public static class LevelTime
    {
        private static int _fixedCount;
        private static int _updateCount;
        private static float _usedTime;
        private static float _usedTotalTime;
        private static bool _inited;

        public static void Init()
        {
            // The flag keeps repeated Init calls from subscribing the handlers more than once.
            if (_inited)
            {
                return;
            }
            
            _inited = true;
            LevelManager.GetInstance().LevelStartEvent += OnLevelStart;
            LevelManager.GetInstance().LevelPlayQuitEvent += OnLevelQuitPlay;
        }

        /// <summary>
        /// Sets the step count and derives simulated time from it. For example, frame 100 with
        /// fixedDeltaTime 0.02 gives 2.0 s. The frame counter and total time are left unchanged.
        /// </summary>
        public static void ResetFrame(int frame)
        {
            _fixedCount = frame;
            _usedTime = _fixedCount * Time.fixedDeltaTime;
        }

        private static void OnLevelStart()
        {
            _fixedCount = 0;
            _updateCount = 0;
            _usedTime = 0;
            _usedTotalTime = 0;
            // Removing before adding keeps a restart that comes without a quit from counting each
            // step twice.
            Timer.RemoveUpdateEvent(OnUpdate);
            Timer.RemoveFixedUpdateEvent(OnFixedUpdate);
            Timer.AddUpdateEvent(OnUpdate);
            Timer.AddFixedUpdateEvent(OnFixedUpdate);
        }

        private static void OnFixedUpdate(float deltaTime)
        {
            _usedTime += deltaTime;
            _fixedCount++;
        }

        private static void OnUpdate(float deltaTime)
        {
            _usedTotalTime += deltaTime;
            _updateCount++;
        }

        private static void OnLevelQuitPlay()
        {
            Timer.RemoveUpdateEvent(OnUpdate);
            Timer.RemoveFixedUpdateEvent(OnFixedUpdate);
        }

        public static int GetFixedCountSinceStart()
        {
            return _fixedCount;
        }

        public static int GetUpdateCountSinceStart()
        {
            return _updateCount;
        }

        public static float GetTimeSinceStart()
        {
            return _usedTime;
        }

        public static float GetTotalTimeSinceStart()
        {
            return _usedTotalTime;
        }
    }
}
