/*
 * Variant that rotates in local space with the direction flipped by inverse −1, and sets its angle
 * through localEulerAngles.
 */
using UnityEngine;

namespace PhysicsProject
{
    public class PhysicsRotateSelf : PhysicsRotate
    {
        void Awake()
        {
            space = Space.Self;
            inverse = -1f;
        }

        public override void SetAngle(float angle)
        {
            transform.localEulerAngles = new Vector3(0f, 0f, angle * GetDirection().z);
        }
    }
}
