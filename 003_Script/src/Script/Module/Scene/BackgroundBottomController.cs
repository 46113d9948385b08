/*
 * Stretches the attached object once at start: width comes from the camera's view size at its
 * minimum size, height is half the current view bounds height. It then moves down along its own y
 * axis by that same height.
 */
using Script.Manager;
using Script.Manager.Game;
using UgcCore.CameraCore;
using UnityEngine;

namespace Script.Module.Scene
{
    public class BackgroundBottomController : MonoBehaviour
    {
        private GameCamera _camera;
        private float _size;
        private void Start()
        {
            _camera = GameManager.GetInstance().GetApplication().AppCamera;
            _size = _camera.GetViewSize(_camera.GetMinSize()).x;
            Resize();
        }

        private void Resize()
        {
            var localScale = transform.localScale;
            localScale.x = _size;
            localScale.y = _camera.GetViewBounds().height * 0.5f;
            transform.localScale = localScale;
            transform.Translate(new Vector3(0, -localScale.y, 0));
        }

        private void Update()
        {
        }
    }
}
