/*
 * Sets up a ProCamera2D on the main camera once the player exists, disables it when level editing
 * or play ends, and reports camera motion from its horizontal movement. The component is added
 * disabled and in manual update mode, so it stays still until other code enables it and drives it.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UgcCore.CameraCore;
using Script.Manager.Level;
using Script.Manager.Object;

public class FreeCameraController : CameraControllerBase
{
    void Awake()
    {
        ObjectManager.GetInstance().PlayerCreatedEvent += OnPlayerCreated;
        LevelManager.GetInstance().LevelEditQuitEvent += HandleOnQuitGaming;
        LevelManager.GetInstance().LevelPlayQuitEvent += HandleOnQuitGaming;
    }

    void OnPlayerCreated()
    {
        var proCamera2d = Camera.main.gameObject.AddComponent<ProCamera2D>();
        proCamera2d.UpdateType = UpdateType.ManualUpdate;
        proCamera2d.enabled = false;

        // Unsubscribing makes this handler add the component only once, even if another player is
        // created later.
        ObjectManager.GetInstance().PlayerCreatedEvent -= OnPlayerCreated;
    }

    void HandleOnQuitGaming()
    {
        if (ProCamera2D.Instance != null)
        {
            ProCamera2D.Instance.enabled = false;
        }
    }

    public override bool IsCameraMoving()
    {
        // Before a player has been created, or whenever no ProCamera2D exists, the camera counts
        // as still.
        if (ProCamera2D.Instance == null)
        {
            return false;
        }

        return ProCamera2D.Instance.IsXAxisMoving;
    }
}
