/*
 * Draws a cyan square 0.3 units on a side, centred on the object and lying in its local XY plane,
 * using immediate-mode GL in the editor and in play. Its initial visibility comes from the stored
 * user setting isSignToggleOn.
 */
namespace PhysicsProject {
    using UnityEngine;
    using Script.Manager.Storage;
    using Script.Module.Storage.UserStorage;

    [ExecuteInEditMode]
    public class GLDrawQuad : MonoBehaviour {
        private const float kSize = 0.15f;
        Material material;
        bool isVisible = true;

        void Awake() {
            material = new Material(Shader.Find("Hidden/Internal-Colored"));
            material.renderQueue = 2500;
            // Reads the saved setting once at Awake; later changes reach this object only through
            // SetVisible.
            isVisible = LocalStorageManager.GetInstance().GetUserData<SettingUserData>("setting_user_data").isSignToggleOn;
        }

        public void SetVisible(bool val) {
            isVisible = val;
        }

        public void OnRenderObject() {
            if (!isVisible) {
                return;
            }

            GL.PushMatrix();

            material.SetPass(0);

            GL.MultMatrix(transform.localToWorldMatrix);

            GL.Begin(GL.QUADS);
            GL.Color(Color.cyan);
            // Corners at ±kSize, so each side is twice kSize.
            GL.Vertex3(-kSize, -kSize, 0);
            GL.Vertex3(-kSize, kSize, 0);
            GL.Vertex3(kSize, kSize, 0);
            GL.Vertex3(kSize, -kSize, 0);
            GL.End();

            GL.PopMatrix();
        }

    }
}
