/*
 * Trigger block that reacts when the player enters. It plays the block's enter sound, then
 * switches the player into shootout mode with the configured gun or into plain combat mode,
 * depending on isShootoutMode.
 */
using Script.Config.ConfigData;
using UnityEngine;

public class PhysicsItemCombatEntry : PhysicsItemBase
{
    public BoxCollider boxCollider;
    private UgcCore.ObjectCore.Logic.CoreObject coreObject;

    public bool isShootoutMode;
    
    public override void Init(UgcCore.ObjectCore.Logic.CoreObject coreObject)
    {
        base.Init(coreObject);
        this.coreObject = coreObject;
        // The collider is added in Init, not Awake, so OnEnable checks for null in case it runs
        // before Init.
        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;
        // Loading the enter sound here lets OnTriggerEnter play it by the same source id.
        Script.Manager.GameAudio.AudioManager.GetInstance().LoadBlockEffect(_coreObject.GetData().SrcId, BlockAudioEvent.Enter);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Script.Manager.GameAudio.AudioManager.GetInstance().PlayBlockEffect(_coreObject.GetData().SrcId, BlockAudioEvent.Enter);
            if (isShootoutMode)
            {
                // Gun settings are read from config at entry time, so the core object must hold
                // PhysicsShootoutEntrySettings whenever shootout mode is on.
                var gunSetting = coreObject.GetConfigData<PhysicsShootoutEntrySettings>().gunSetting;
                PlayerController.instance.EnterShootoutMode(gunSetting);
            }
            else
            {
                PlayerController.instance.EnterCombatMode();
            }
        }
    }

    void OnEnable()
    {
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
