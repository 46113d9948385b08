/*
 * Receives animation events: Fire and Stop raise the fireEvent and stopEvent C# events.
 * ChangeMaterial swaps the skinned mesh's material, and ResetMaterial restores the one captured in
 * Awake.
 */
using System;
using UnityEngine;

namespace Tmp
{
    public class AnimationFrameEvent : MonoBehaviour
    {
        public SkinnedMeshRenderer targetSkinnedMeshRenderer;
        [HideInInspector]
        public Material defaultMaterial;

        public event Action fireEvent;
        public event Action stopEvent;

        // Use this for initialization
        void Awake()
        {
            if (targetSkinnedMeshRenderer != null)
            {
                // Reading material gives the renderer its own material instance, which is kept as
                // the default.
                defaultMaterial = targetSkinnedMeshRenderer.material;
            }
        }

        public void Fire()
        {
            if (fireEvent != null)
            {
                fireEvent();
            }
        }

        public void Stop()
        {
            if (stopEvent != null)
            {
                stopEvent();
            }
        }

        public void ChangeMaterial(Material material)
        {
            // Has no null check, so targetSkinnedMeshRenderer must be set.
            targetSkinnedMeshRenderer.material = material;
        }

        private void OnDestroy()
        {
            // Destroys whichever material the renderer holds at this point, not necessarily the
            // default.
            if (targetSkinnedMeshRenderer != null)
                Destroy(targetSkinnedMeshRenderer.material);
        }

        public void ResetMaterial()
        {
            if (targetSkinnedMeshRenderer != null && defaultMaterial != null)
            {
                targetSkinnedMeshRenderer.material = defaultMaterial;
            }
        }
    }
}
