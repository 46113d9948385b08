/*
 * Leaves fading afterimages behind the object. Every few frames, Update takes a snapshot through
 * CreateFrame. A snapshot holds a copy of each skinned and plain mesh under the object, with a
 * shifted pose and a material copy that uses the trail shader. A tween then takes the snapshot's
 * alpha to zero over duration. Its update callback writes that alpha into the materials and draws
 * the snapshot again. When the tween completes, Release frees what the snapshot created.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;
using Util;

namespace PhysicsProject
{
    /// <summary>
    /// 生命流光
    /// </summary>
    public class MotionTrail : MonoBehaviour
    {
        /// <summary>
        /// One snapshot. Entry i of meshes, matrices and materials belongs to the same renderer,
        /// with skinned renderers first and mesh filters after them. bakedMeshes holds only the
        /// meshes that baking created, and the snapshot owns them.
        /// </summary>
        private class MotionTrailFrame
        {
            public List<Mesh> meshes = new List<Mesh>();
            public List<Matrix4x4> matrices = new List<Matrix4x4>();
            public List<Material> materials = new List<Material>();
            public List<Mesh> bakedMeshes = new List<Mesh>();
            /// <summary>
            /// The tween config names this property by the string "alpha", so a rename here must
            /// also be made in Update.
            /// </summary>
            public float alpha { get; set; }

            /// <summary>
            /// Destroys the baked meshes and copied materials, then empties the lists.
            /// </summary>
            public void Release()
            {
                // Mesh-filter meshes are listed only in meshes and are not destroyed here, because
                // the snapshot did not create them.
                foreach (var mat in materials) Object.Destroy(mat);
                foreach (var mesh in bakedMeshes) Object.Destroy(mesh);
                bakedMeshes.Clear();
                materials.Clear();
                meshes.Clear();
                matrices.Clear();
            }
        }

        /// <summary>
        /// Seconds a snapshot takes to fade from the starting alpha to zero.
        /// </summary>
        [SerializeField] float duration = 0.5f;

        /// <summary>
        /// Seconds between snapshots; Update turns this into a step counted in frames.
        /// </summary>
        [SerializeField] float interval = 0.1328f;

        [SerializeField] float alpha = 1.0f;

        [SerializeField] float xOffset;

        /// <summary>
        /// Chooses the z shift of the snapshots: +1 when true, −1 when false.
        /// </summary>
        [SerializeField] bool isBackground;

        private Shader shader;

        void Awake()
        {
            // Looked up once; every material copy made in CreateFrame is switched to this shader.
            shader = Shader.Find("PhysicsProject/MotionTrail");
        }

        /// <summary>
        /// Replaces the inspector values at runtime. The new values apply from the next Update
        /// check and the next snapshot.
        /// </summary>
        public void SetParams(float duration, float interval, float alpha, float xOffset, bool isBackground)
        {
            this.duration = duration;
            this.interval = interval;
            this.alpha = alpha;
            this.xOffset = xOffset;
            this.isBackground = isBackground;
        }

        MotionTrailFrame CreateFrame()
        {
            MotionTrailFrame frame = new MotionTrailFrame();
            // Renderers are gathered again for each snapshot, so children added later are
            // included.
            SkinnedMeshRenderer[] skinnedMeshList = GetComponentsInChildren<SkinnedMeshRenderer>();
            MeshFilter[] filterList = GetComponentsInChildren<MeshFilter>();

            for (int i = 0; i < skinnedMeshList.Length; i++)
            {
                Mesh bakedMesh = new Mesh();
                // BakeMesh freezes the current skinned pose into a new mesh, so later animation
                // does not move the afterimage.
                skinnedMeshList[i].BakeMesh(bakedMesh);
                frame.meshes.Add(bakedMesh);
                frame.bakedMeshes.Add(bakedMesh);
                var trans = skinnedMeshList[i].transform;
                // Worked example: a transform at (2, 0, 0) with xOffset 0.5 and isBackground false
                // gives (2.5, 0, −1).
                var position = trans.position + (isBackground ? Vector3.forward : -Vector3.forward);
                position.x += xOffset;
                Matrix4x4 matrix = trans.localToWorldMatrix;
                // Only the translation column is replaced, so the rotation and scale of
                // localToWorldMatrix are kept.
                matrix.SetColumn(3, new Vector4(position.x, position.y, position.z, 1));
                frame.matrices.Add(matrix);

                // Copying the material lets the fade change alpha without touching the live
                // renderer's material.
                Material mat = new Material(skinnedMeshList[i].material);
                mat.shader = shader;
                frame.materials.Add(mat);
            }

            for (int i = 0; i < filterList.Length; ++i)
            {
                frame.meshes.Add(filterList[i].mesh);
                var trans = filterList[i].transform;
                var position = trans.position + (isBackground ? Vector3.forward : -Vector3.forward);
                position.x += xOffset;
                Matrix4x4 matrix = trans.localToWorldMatrix;
                matrix.SetColumn(3, new Vector4(position.x, position.y, position.z, 1));
                frame.matrices.Add(matrix);
                // Expects a MeshRenderer on the same object as each MeshFilter.
                Material mat = new Material(filterList[i].GetComponent<MeshRenderer>().material);
                mat.shader = shader;
                frame.materials.Add(mat);
            }

            return frame;
        }

        void Update()
        {
            // With the default interval, 0.1328 / 0.0166 rounds to 8, so a snapshot is taken on
            // every 8th frame, about 7.5 per second at 60 fps.
            if (Time.frameCount % Mathf.RoundToInt(interval / 0.0166f) != 0)
            {
                return;
            }

            var frameData = CreateFrame();
            frameData.alpha = alpha;

            // The config drives alpha to 0.0 over duration. The two callbacks capture frameData,
            // which keeps the snapshot alive until the tween completes.
            Go.to(frameData, duration, new GoTweenConfig()
                .floatProp("alpha", 0.0f)
                .onUpdate((obj) =>
                {
                    var meshes = frameData.meshes;
                    var matrices = frameData.matrices;
                    var materials = frameData.materials;
                    for (int i = 0; i < meshes.Count; ++i)
                    {
                        var color = materials[i].color;
                        color.a = frameData.alpha;
                        materials[i].color = color;
                        // Graphics.DrawMesh renders only for the current frame, so the snapshot
                        // stays visible only while this callback keeps running.
                        Graphics.DrawMesh(meshes[i], matrices[i], materials[i], 0);
                    }
                })
                .onComplete((obj) =>
                {
                    // Frees the baked meshes and material copies once the fade is done.
                    frameData.Release();
                    frameData = null;
                }));
        }
    }
}
