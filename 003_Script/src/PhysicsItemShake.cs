/*
 * Plays a one-time camera shake when the player passes this object's x position. If the player is
 * already beyond its right edge, the component turns off without shaking. Example: pivot x 10 and
 * bounds width 4 put the edge at 12, so a player at 11 triggers the shake and a player at 13 does
 * not.
 */
using PhysicsProject;
using UnityEngine;

public class PhysicsItemShake : MonoBehaviour
{
    private MeshRenderer meshRenderer;
    private PhysicsShakeSettings physicsShakeSettings;

    void Awake()
    {
        meshRenderer = GetComponentInChildren<MeshRenderer>();
    }

    public void SetSettings(PhysicsShakeSettings physicsShakeSettings)
    {
        this.physicsShakeSettings = physicsShakeSettings;
    }

    void Update()
    {
        var x = transform.position.x + meshRenderer.bounds.size.x * 0.5f;
        // The edge check runs first, so a player who is already past the object never causes a
        // shake.
        if (PlayerController.instance.transform.position.x > x)
        {
            enabled = false;
            return;
        }

        if (PlayerController.instance.transform.position.x > transform.position.x)
        {
            Shake();
            enabled = false;
        }
    }

    private void Shake()
    {
        // Any running shake is stopped before the new one starts, so the new one is not layered on
        // top.
        EffectManager.StopShake();
        EffectManager.Shake(physicsShakeSettings.shakePower, physicsShakeSettings.shakeSpan,
            physicsShakeSettings.shakeTimes);
    }
}
