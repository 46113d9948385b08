namespace PhysicsProject
{
    using UnityEngine;

    /// <summary>
    /// Marks a bullet and its team. A bullet entering a damageable item of another team deals it
    /// one hit, shows the hit effect there and goes back to its pool.
    /// </summary>
    public class BulletComponent : MonoBehaviour
    {
        public int teamId;
        GameObject hitEffect;

        /// <summary>
        /// One copy of the effect per bullet, kept beside it and moved to each hit.
        /// </summary>
        public void SetHitEffect(GameObject hitEffectPrefab)
        {
            hitEffect = Instantiate(hitEffectPrefab, transform.parent);
            hitEffect.SetActive(false);
        }

        void OnTriggerEnter(Collider other)
        {
            var item = other.GetComponentInParent<PhysicsItemBase>();
            if (item != null && item.TryTakeDamage(teamId, 1))
            {
                if (hitEffect != null)
                {
                    // Switched off and on so its particles start again.
                    hitEffect.SetActive(false);
                    hitEffect.transform.position = transform.position;
                    hitEffect.SetActive(true);
                }

                gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            if (hitEffect != null)
            {
                Destroy(hitEffect);
            }
        }
    }
}
