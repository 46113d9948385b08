/*
 * Base class for physics game items. It holds team and damage flags, an optional separate trigger
 * object built around a PhysicsTriggerHandler, and the team check that decides whether a hit
 * becomes TakeDamage. Subclasses override TakeDamage and Die and choose when to build the trigger.
 */
using Script.Manager.GameAudio;
using Script.Manager.Object.ObjectLogic.BossBlockV2;
using UgcCore.ObjectCore.Logic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PhysicsItemBase : MonoBehaviour
{
    [HideInInspector]
    public bool isAttackable;
    [HideInInspector]
    public bool isDamageable;
    [HideInInspector]
    public int teamId;

    protected bool isVisible;
    protected CoreObject _coreObject;
    protected GameObject triggerObject;
    protected PhysicsTriggerHandler physicsTriggerHandler;

    /// <summary>
    /// True only when the active scene is named "PhysicsTest".
    /// </summary>
    protected static bool IsTestScene
    {
        get
        {
            return SceneManager.GetActiveScene().name == "PhysicsTest";
        }
    }

    public virtual void Init(CoreObject coreObject)
    {
        _coreObject = coreObject;
    }

    /// <summary>
    /// With inheritParent true the trigger becomes a child and moves with this item. Otherwise it
    /// is a sibling under the same parent that copies position and rotation only once, at creation.
    /// </summary>
    protected void CreateTriggerGameObject(bool inheritParent = false)
    {
        triggerObject = new GameObject("TriggerObject");
        if (inheritParent)
        {
            triggerObject.transform.parent = transform;
            triggerObject.transform.position = transform.position;
            triggerObject.transform.rotation = transform.rotation;
        }
        else
        {
            triggerObject.transform.parent = transform.parent;
            triggerObject.transform.position = transform.position;
            triggerObject.transform.rotation = transform.rotation;
        }
        physicsTriggerHandler = triggerObject.AddComponent<PhysicsTriggerHandler>();
    }

    /// <summary>
    /// Builds the trigger and sets its box collider's center and size in the trigger object's local
    /// space.
    /// </summary>
    protected PhysicsTriggerHandler CreateTriggerGameObject(Vector3 center, Vector3 size, bool inheritParent = false)
    {
        CreateTriggerGameObject(inheritParent);
        physicsTriggerHandler.boxCollider.center = center;
        physicsTriggerHandler.boxCollider.size = size;
        return physicsTriggerHandler;
    }

    private void OnDestroy()
    {
        // Removes the trigger too, since a sibling trigger would otherwise outlive this item.
        if (triggerObject != null)
        {
            Destroy(triggerObject);
        }
    }

    public virtual void TakeDamage(float power = 0f)
    {
    }

    public bool TryTakeDamage(int teamId, int damagePower)
    {
        // Either flag allows damage, but only from a different team. Example: teamId -1 hit by
        // team 0 takes damage and returns true, while a same-team hit returns false.
        if ((isAttackable || isDamageable) && this.teamId != teamId)
        {
            TakeDamage(damagePower);
            return true;
        }
        return false;
    }

    public bool TryTakeDamage(CollisionData data)
    {
        if ((isAttackable || isDamageable) && teamId != data.teamID)
        {
            TakeDamage(data.damagePower);
            return true;
        }
        return false;
    }

    public virtual void Die()
    {
    }

    public int GetDirection()
    {
        return -1;
    }
}
