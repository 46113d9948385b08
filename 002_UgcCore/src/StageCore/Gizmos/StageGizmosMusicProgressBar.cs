/*
 * Shows a vertical line that moves right across the stage at a set speed, driven by Timer's
 * fixed-update event. AddGizmosRenderer must run first, because it adds and styles the
 * LineRenderer and keeps its transform. Start sets the line's height, x offset and speed and
 * subscribes UpdatePos. Each fixed step then adds step time times speed to the local x until Stop
 * unsubscribes, and Clear hides the line.
 */
namespace UgcCore.StageCore.Gizmos
{
    using StageCore.StageGizmos.Data;
    using UnityEngine;

    using GameApplicationCore;
    using TimerCore;

    public class StageGizmosMusicProgressBar : StageGizmosBase
    {
        private LineRenderer _lineRenderer;
        private MusicPlayProgressBarConfigData _musicPlayProgressBarData;
        private float _speedPerframe;
        private float _speed;
        private Transform _transform;
        public StageGizmosMusicProgressBar(MusicPlayProgressBarConfigData barData)
        {
            this._musicPlayProgressBarData = barData;
        }

        /// <summary>
        /// Delegate combining keeps duplicates, so every call adds one more UpdatePos subscription
        /// and each Stop removes only one.
        /// </summary>
        public void Start(float height, float offsetX, float speed)
        {
            this._lineRenderer.gameObject.SetActive(true);
            var pos  = Vector3.zero;
            this._lineRenderer.SetPosition(0, pos);
            pos.y += height;
            this._lineRenderer.SetPosition(1, pos);
            this._speed = speed;
            var localPos = this.GetPosition();
            // Only x is reset; y and z keep the object's current local values.
            localPos.x = offsetX;
            this.SetPosition(localPos);
            Timer.AddFixedUpdateEvent(this.UpdatePos);
        }

        public void Stop()
        {
            Timer.RemoveFixedUpdateEvent(this.UpdatePos);
        }

        public void Clear()
        {
            this._lineRenderer.gameObject.SetActive(false);
        }
        
        private void UpdatePos(float f)
        {
            this._speedPerframe = f * this._speed;
            this.Draw();
        }

        public void SetSpeed(float f)
        {
            this._speed = f;
        }
        
        private void Draw()
        {
            var pos = this.GetPosition();
            pos.x += this._speedPerframe;
            this.SetPosition(pos);
        }

        public Vector3 GetPosition()
        {
            return _transform.localPosition;
        }

        private void SetPosition(Vector3 position)
        {
            this._transform.localPosition = position;
        }
        
        public override string GetGizmosName()
        {
            return "MusicProgressBar";
        }

        public override void AddGizmosRenderer(GameObject gameObject)
        {

            base.AddGizmosRenderer(gameObject);
            this._lineRenderer = gameObject.AddComponent<LineRenderer>();
            this._lineRenderer.material = new Material(GameApplication.CurrentApplication.GameApplicationConfig.StageConfigData.LineShader);
            this._transform = this._lineRenderer.transform;
            this._lineRenderer.startColor = this._musicPlayProgressBarData.LineColor;
            this._lineRenderer.endColor = this._musicPlayProgressBarData.LineColor;
            this._lineRenderer.startWidth = this._musicPlayProgressBarData.Width;
            this._lineRenderer.endWidth = this._musicPlayProgressBarData.Width;
            this._lineRenderer.positionCount = 2;
            // The points are local, so moving the transform in Draw moves the whole line.
            this._lineRenderer.useWorldSpace = false;
        }
    }
}
