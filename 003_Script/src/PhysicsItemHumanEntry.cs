/*
 * Adds a trigger box that switches the player into the humanoid state when they enter it. The
 * block's enter sound is loaded in Init and played on entry, keyed by the block's SrcId. In the
 * test scene Awake calls Init(null), so every audio call checks _coreObject first.
 */
using PhysicsProject;
using Script.Config;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using UnityEngine;
using ConfigData = Script.Config.ConfigData;

public class PhysicsItemHumanEntry : PhysicsItemBase
{
    public BoxCollider boxCollider;

    void Awake()
    {
        if (IsTestScene)
        {
            Init(null);
        }
    }

    public override void Init(UgcCore.ObjectCore.Logic.CoreObject coreObject)
    {
        base.Init(coreObject);
        // Init adds the trigger box, so OnEnable and OnDisable find nothing to toggle before Init
        // has run.
        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;
        if (_coreObject != null)
            AudioManager.GetInstance().LoadBlockEffect(_coreObject.GetData().SrcId,
                ConfigData.BlockAudioEvent.Enter);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (_coreObject != null)
                AudioManager.GetInstance().PlayBlockEffect(_coreObject.GetData().SrcId,
                    ConfigData.BlockAudioEvent.Enter);
            // The state switch happens even without a core object, which is the test-scene case.
            PlayerController.instance.SetAsHumanoidState();
        }
    }

    private void OnEnable()
    {
        if (boxCollider != null)
            boxCollider.enabled = true;
    }

    private void OnDisable()
    {
        if (boxCollider != null)
            boxCollider.enabled = false;
    }
}
