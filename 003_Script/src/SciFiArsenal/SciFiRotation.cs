/*
 * Turns the transform each frame by rotateVector degrees per second, multiplied by frame time,
 * about either local or world axes, as rotateSpace selects.
 */
using UnityEngine;

namespace SciFiArsenal
{
    public class SciFiRotation : MonoBehaviour
    {

        [Header("Rotate axises by degrees per second")]
        public Vector3 rotateVector = Vector3.zero;
        public enum spaceEnum { Local, World };
        public spaceEnum rotateSpace;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (rotateSpace == spaceEnum.Local)
            {
                // Calling Rotate without a Space argument uses Space.Self, so the axes follow the
                // object's current orientation.
                transform.Rotate(rotateVector * Time.deltaTime);
            }
            if (rotateSpace == spaceEnum.World)
            {
                transform.Rotate(rotateVector * Time.deltaTime, Space.World);
            }
        }
    }
}
