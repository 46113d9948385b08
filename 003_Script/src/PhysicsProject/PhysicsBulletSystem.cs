/*
 * Attaches one LinearShotBehaviour per shot pattern in a gun's settings to this GameObject and
 * fires or stops them together. Level quit, start, replay and edit-play events remove every
 * shooter and bullet system in the scene. Destroying a system lets its bullets in flight finish
 * before their shooters remove themselves.
 */
namespace PhysicsProject
{
    using System.Collections.Generic;
    using UnityEngine;

    public class PhysicsBulletSystem : MonoBehaviour
    {
        readonly List<LinearShotBehaviour> linearShots = new List<LinearShotBehaviour>();
        public PhysicsGunSettings gunSettings;

        /// <summary>
        /// Runs at subsystem registration so the level event hooks are in place before any scene
        /// loads.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnInited()
        {
            Script.Manager.Level.LevelManager.GetInstance().LevelEditQuitEvent += RemoveAll;
            Script.Manager.Level.LevelManager.GetInstance().LevelPlayQuitEvent += RemoveAll;
            Script.Manager.Level.LevelManager.GetInstance().LevelPlayInitedEvent += RemoveAll;
            Script.Manager.Level.LevelManager.GetInstance().LevelReplayEvent += RemoveAll;
            Script.Manager.Level.LevelManager.GetInstance().LevelEditPlayEvent += (bool obj) =>
            {
                PhysicsBulletSystem.RemoveAll();
            };
        }

        /// <param name="settings"> Gun settings </param>
        /// <param name="firePointTransform"> The source of fire, if NULL, will be used as the component transform.</param>
        public PhysicsBulletSystem Init(PhysicsGunSettings settings, int teamId, Transform firePointTransform = default, GameObject alternativeBulletPrefab = null)
        {
            gunSettings = settings;

            settings.shotPatterns.ForEach(obj =>
            {
                // A PlayerController on this object marks the shooter as the player's, which
                // selects the player's velocity and free-mode direction in LinearShotBehaviour.
                var isPlayer = GetComponent<PlayerController>() != null;
                var linearShot = gameObject.AddComponent<LinearShotBehaviour>()
                    .Init(obj.pattern, teamId, isPlayer, alternativeBulletPrefab);
                
                // Falls back to this component's transform when no fire point is given.
                linearShot.SetFirePointTransform(firePointTransform == null ? transform : firePointTransform);
                linearShots.Add(linearShot);
            });

            return this;
        }

        public void Fire()
        {
            // Every pattern starts with the gun's shared startDelay.
            linearShots.ForEach(obj => obj.Fire(gunSettings.startDelay));
        }

        public void Ceasefire()
        {
            linearShots.ForEach(obj => obj.Ceasefire());
        }

        void OnDestroy()
        {
            linearShots.ForEach(obj =>
            {
                // Shooters already removed by RemoveAll or their own Destory are skipped.
                if (obj != null)
                {
                    obj.Ceasefire();
                    // Stops new shots but leaves bullets in flight, which the shooter destroys
                    // once none is still active.
                    obj.ScheduleToDestory();
                }
            });
        }

        public static void RemoveAll()
        {
            // Destroys shooters right away, bullets included, instead of letting them finish.
            var linearShotBehaviours = GameObject.FindObjectsOfType<LinearShotBehaviour>();
            foreach (LinearShotBehaviour behaviour in linearShotBehaviours)
            {
                behaviour.Destory();
            }

            PhysicsBulletSystem[] physicsBulletSystems = GameObject.FindObjectsOfType<PhysicsBulletSystem>();
            foreach (PhysicsBulletSystem bulletSystem in physicsBulletSystems)
            {
                // Emptying the list first leaves OnDestroy with no shooters to schedule.
                bulletSystem.linearShots.Clear();
                Destroy(bulletSystem);
            }
        }
    }
}
