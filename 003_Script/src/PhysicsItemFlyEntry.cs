/*
 * Trigger block that starts flight when the player enters. It plays the enter sound if it has a
 * core object, hides the active children under body and raises TriggeredEvent, while Reset shows
 * them all again. SetBody must be called before either, since both walk body.
 */
using System;
using UnityEngine;

public class PhysicsItemFlyEntry : PhysicsItemBase
{
    public BoxCollider boxCollider;

    private Transform body;

    void Awake()
    {
        // A test scene has no core object, so Init runs with null and audio is skipped.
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
        if (coreObject != null)
            Script.Manager.GameAudio.AudioManager.GetInstance().LoadBlockEffect(_coreObject.GetData().SrcId, Script.Config.ConfigData.BlockAudioEvent.Enter);
    }

    public void SetBody(Transform body)
    {
        this.body = body;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (_coreObject != null)
                Script.Manager.GameAudio.AudioManager.GetInstance().PlayBlockEffect(_coreObject.GetData().SrcId, Script.Config.ConfigData.BlockAudioEvent.Enter);
            PlayerController.instance.StartFly();

            
            // Without the include-inactive flag, only active objects are returned, and the body
            // itself is skipped so only its children are hidden.
            var transforms = body.GetComponentsInChildren<Transform>();
            
            foreach (Transform t in transforms)
            {
                if(t != body)t.gameObject.SetActive(false);
            }

            TriggeredEvent?.Invoke();
        }
    }

    public void Reset()
    {
        // Includes inactive objects so everything hidden on entry comes back, the body included.
        var transforms = body.GetComponentsInChildren<Transform>(true);
            
        foreach (Transform t in transforms)
        {
            t.gameObject.SetActive(true);
        }
    }

    public event Action TriggeredEvent;
}
