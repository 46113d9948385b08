namespace PhysicsProject
{
    using UnityEngine;

    /// <summary>
    /// One pooled bullet: its object and parts, and how it flies.
    /// </summary>
    public class BulletData
    {
        public GameObject gameObject;
        public Rigidbody rigidbody;
        public Renderer renderer;
        /// <summary>
        /// Shooter's velocity at fire time, added every step.
        /// </summary>
        public Vector3 initialVelocity;
        public Vector3 direction;
    }
}
