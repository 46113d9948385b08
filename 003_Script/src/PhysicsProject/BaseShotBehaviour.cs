namespace PhysicsProject
{
    using UnityEngine;

    /// <summary>
    /// Base of the shot behaviours; every bullet they make is parented under one shared
    /// "BulletContainer" object, created on first use.
    /// </summary>
    public abstract class BaseShotBehaviour : MonoBehaviour
    {
        static GameObject container;

        protected GameObject bulletContainer
        {
            get
            {
                if (container == null)
                {
                    container = new GameObject("BulletContainer");
                }

                return container;
            }
        }
    }
}
