/*
 * Spins the object about the z axis each frame at speed degrees per second, in the direction set
 * by direction and flipped by inverse. Rotation is skipped while the assigned mesh renderer is not
 * visible. SetAngle sets an absolute z angle using the same sign.
 */
using UnityEngine;

namespace PhysicsProject
{
    /// <summary>
    /// 旋转
    /// </summary>
    public class PhysicsRotate : MonoBehaviour
    {
        public RotateDirection direction;
        public float speed = 1f;
        public float inverse = 1f;
        /// <summary>
        /// Left at its default of Space.World unless a subclass sets it.
        /// </summary>
        protected Space space;

        private MeshRenderer meshRenderer;
        void Awake()
        {
            // Used only for the visibility check in Update. SetMeshRenderer can replace it.
            meshRenderer = GetComponentInChildren<MeshRenderer>();
        }

        public virtual void SetAngle(float angle)
        {
            // Sets an absolute angle. Example: direction Right with inverse 1 and angle 30 gives a
            // z angle of −30.
            transform.eulerAngles = new Vector3(0f, 0f, angle * GetDirection().z);
        }

        public void SetMeshRenderer(MeshRenderer meshRenderer)
        {
            this.meshRenderer = meshRenderer;
        }

        protected Vector3 GetDirection()
        {
            // Left spins about +z, Right about -z, then flipped by inverse.
            return (direction == RotateDirection.Left ? Vector3.forward : -Vector3.forward) * inverse;
        }

        void Update()
        {
            // With no renderer assigned, the object always rotates. With one assigned, it rotates
            // only while some camera sees it.
            if (meshRenderer != null && !meshRenderer.isVisible)
            {
                return;
            }

            transform.Rotate(GetDirection() * Time.deltaTime * speed, space);
        }
    }
}
