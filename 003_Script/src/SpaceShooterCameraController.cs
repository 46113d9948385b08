/*
 * Camera controller whose IsCameraMoving always returns false, so callers treat the camera as
 * still; its Awake and quit handler do nothing.
 */
using UnityEngine;
using Script.Manager.Level;
using Script.Manager.Object;
using UgcCore.CameraCore;

public class SpaceShooterCameraController : CameraControllerBase
{
    void Awake()
    {
    }

    void OnPlayerCreated()
    {
        ObjectManager.GetInstance().PlayerCreatedEvent -= OnPlayerCreated;
    }

    void HandleOnQuitGaming()
    {
    }

    public override bool IsCameraMoving()
    {
        return false;
    }
}
