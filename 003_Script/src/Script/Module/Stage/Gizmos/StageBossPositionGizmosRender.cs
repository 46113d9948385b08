/*
 * MonoBehaviour that outlines in green, with immediate-mode GL lines, the screen-sized area
 * centred on a boss. Nothing is drawn until SetBoss supplies the boss data and works out the
 * rectangle.
 */
using Script.Manager.Game;
using Script.Manager.Object.ObjectData;
using Script.Module.View;
using UgcCore.ObjectCore.Data;
using UnityEngine;

namespace Script.Module.Stage.Gizmos
{
    public class StageBossPositionGizmosRender : MonoBehaviour
    {
        private Material _material;
        private Color _gridLineColor;
        private Matrix4x4 _matrix4X4;

        private BossBlockData _data;
        private Bounds _viewBound;

        private void OnRenderObject()
        {
            if (_data == null) return;
            _material.SetPass(0);
            GL.PushMatrix();
            GL.MultMatrix(_matrix4X4);
            GL.Begin(GL.LINES);
            GL.Color (_gridLineColor);
            // GL.LINES takes vertex pairs, so each corner appears twice: bottom-left to top-left,
            // then to top-right, then to bottom-right, then back to bottom-left.
            GL.Vertex(_viewBound.min);
            var minP = _viewBound.min + Vector3.up * _viewBound.size.y;
            GL.Vertex(minP);

            GL.Vertex(minP);
            var maxP = _viewBound.min + _viewBound.size;
            GL.Vertex(maxP);

            GL.Vertex(maxP);
            var maxR = _viewBound.min + Vector3.right * _viewBound.size.x;
            GL.Vertex(maxR);

            GL.Vertex(maxR);
            GL.Vertex(_viewBound.min);
            GL.End ();
            GL.PopMatrix ();
        }

        public void SetBoss(BossBlockData data)
        {
            _data = data;

            _matrix4X4 = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
            _material = new Material(GameManager.GetInstance().GetApplication().AppStage.GetStageConfig().LineShader);
            _gridLineColor = Color.green;
            // The play camera size is half the view height, so the height doubles it. For example,
            // size 5 and ratio 1.6 give a rectangle 10 high and 16 wide, centred on the boss
            // position.
            var height = 2 * GameManager.GetInstance().GetModule<ViewModule>().GetPlayCameraSize();
            var ratio = GameManager.GetInstance().GetApplication().AppCamera.GetScreenRatio();
            var width = ratio * height;
            var size = new Vector2(width, height);
            _viewBound = new Bounds(data.Position, size);
        }
    }
}
