/*
 * Trigger block that takes the player out of combat mode on entry, and plays the block's enter
 * sound when it has a core object.
 */
using Script.Config.ConfigData;
using UnityEngine;

public class PhysicsItemCombatExit : PhysicsItemBase
{
    public BoxCollider boxCollider;

    void Awake()
    {
        // A test scene has no core object, so Init runs with null and the _coreObject checks skip
        // every audio call.
        if (IsTestScene)
        {
            Init(null);
        }
    }
    
    public override void Init(UgcCore.ObjectCore.Logic.CoreObject coreObject)
    {
        base.Init(coreObject);
        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;
        if (_coreObject != null)
            Script.Manager.GameAudio.AudioManager.GetInstance().LoadBlockEffect(_coreObject.GetData().SrcId, BlockAudioEvent.Enter);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (_coreObject != null)
                Script.Manager.GameAudio.AudioManager.GetInstance().PlayBlockEffect(_coreObject.GetData().SrcId, BlockAudioEvent.Enter);
            PlayerController.instance.ExitCombatMode();
        }
    }

    void OnEnable()
    {
        // The collider is null until Init has added it.
        if (boxCollider != null)
        {
            boxCollider.enabled = true;
        }
    }

    void OnDisable()
    {
        boxCollider.enabled = false;
    }
}
