/*
 * Draws a reference grid of unit cells as GL lines in the local space of its GameObject, mapped
 * into the world by the object's transform. Awake installs a no-op render function. Init reads the
 * config and the stage LineShader, sizes the grid and swaps in RenderGrid, which OnRenderObject
 * then calls each time Unity renders. RecalculateColumn sets the column count from how far the
 * camera view reaches right of the object. The two visibility flags choose whether the grid lines,
 * the start and ground lines, both, or nothing is drawn.
 */
namespace UgcCore.StageCore.Gizmos.Renderer
{
    using System;
    using GameApplicationCore;
    using StageCore.Gizmos.Data;
    using UnityEngine;

    [DisallowMultipleComponent]
    public class RefGridRenderer : MonoBehaviour
    {
        #region 声明

        /// <summary>
        /// 材质
        /// </summary>
        private Material _material;
        /// <summary>
        /// 目标变换组件
        /// </summary>
        private Transform _drawObject;

        /// <summary>
        /// 固定转换参考
        /// </summary>
        private Matrix4x4 _matrix4X4;

        /// <summary>
        /// 网格边界
        /// </summary>
        private Bounds _bounds;

        /// <summary>
        /// 网格渲染方法
        /// </summary>
        private Action RenderFunction;

        /// <summary>
        /// 坐标点
        /// </summary>
        private Vector3 _tempVector3 = Vector3.zero;

        /// <summary>
        /// 配置
        /// </summary>
        private RefGridConfig _config;

        /// <summary>
        /// 是否显示地面线
        /// </summary>
        private bool _groundVisible = true;

        /// <summary>
        /// 是否显示参考格线
        /// </summary>
        private bool _gridVisible = true;

        /// <summary>
        /// 网格线颜色
        /// </summary>
        private Color _gridLineColor;

        /// <summary>
        /// 地面线颜色
        /// </summary>
        private Color _groundLineColor;

        /// <summary>
        /// 起始位置
        /// </summary>
        private Vector3 StartPoint;

        /// <summary>
        /// 起始线颜色
        /// </summary>
        private Color _startLineColor;

        /// <summary>
        /// 列数
        /// </summary>
        private int Column;

        /// <summary>
        /// 舞台静态配置
        /// </summary>
        private StageConfig _stageConfig;

        #endregion

        #region Unity内置方法

        /// <summary>
        /// On an active GameObject Unity runs Awake inside AddComponent, so _drawObject is set
        /// before a caller can reach Init.
        /// </summary>
        void Awake()
        {
            _drawObject = transform;

            // Until Init succeeds, OnRenderObject calls this empty action and draws nothing.
            RenderFunction = () => { };
        }

        #endregion

        #region 初始化

        public void Init(RefGridConfig gridConfig)
        {
            // A null config or a missing LineShader keeps the no-op render function, so nothing is
            // drawn.
            if (gridConfig == null)
            {
                return;
            }

            _stageConfig = GameApplication.CurrentApplication.GameApplicationConfig.StageConfigData;
            if (_stageConfig.LineShader == null)
            {
                return;
            }

            _config = gridConfig;
            // Needs _config, assigned just above, and the application camera.
            RecalculateColumn();
            _material = new Material(_stageConfig.LineShader);
            // The bounds are centred on the origin and RecalculateColumn only changes their size,
            // so StartPoint stays at the local origin and the grid grows right and up from it.
            _bounds = new Bounds(Vector3.zero, new Vector3(Column, _config.RowCount, 1));
            _gridLineColor = _config.GridColor;
            _groundLineColor = _config.GroundLineColor;
            _startLineColor = _config.StartLineColor;
            StartPoint = _bounds.center;
            RenderFunction = RenderGrid;
            var pos = _drawObject.localPosition;
            // Only local z changes, taken from the config's Depth; x and y are kept.
            pos.z = _config.Depth;
            _drawObject.localPosition = pos;
        }

        #endregion

        #region Unity内置生命周期

        private void OnRenderObject()
        {
            // With both flags off, no pass or GL state is set up at all.
            if (!_gridVisible && !_groundVisible)
                return;

            RenderFunction();
        }
        #endregion

        /// <summary>
        /// 计算列数
        /// </summary>
        public void RecalculateColumn()
        {
            var rightDis = GameApplication.CurrentApplication.AppCamera.GetViewBounds().xMax - _drawObject.position.x;
            // Example: with the view's right edge at 20.3, the object at x 0 and a GridWidth of 1,
            // ceil(20.3) is 21, plus 5 gives 26 columns.
            this.Column = Mathf.CeilToInt(rightDis / _config.GridWidth) + 5;
            _bounds.size = new Vector3(Column, _config.RowCount, 1f);
        }

        #region 渲染相关

        /// <summary>
        /// 渲染参考格线
        /// </summary>
        private void RenderGrid()
        {
            // SetPass must come before GL.Begin so the lines use this material, and
            // PushMatrix/PopMatrix keep the multiplied matrix from leaking into later drawing.
            _material.SetPass(0);
            GL.PushMatrix();
            // Rebuilt on every render from world position, rotation and lossy scale, so the grid
            // follows the object as it moves.
            _matrix4X4 = Matrix4x4.TRS(_drawObject.position, _drawObject.rotation, _drawObject.lossyScale);
            GL.MultMatrix(_matrix4X4);
            //Gl 记录模式
            GL.Begin(GL.LINES);
            if (_gridVisible)
            {
                GL.Color(_gridLineColor);

                //画竖线
                for (int x = 1; x <= Column; x++)
                {
                    _tempVector3.x = x;
                    _tempVector3.y = 0;
                    Vector3 orginCenter = StartPoint + _tempVector3;

                    _tempVector3.y = _bounds.size.y;
                    Vector3 xLineEnd = StartPoint + _tempVector3;
                    GL.Vertex(orginCenter);
                    GL.Vertex(xLineEnd);
                }

                //画横线
                for (int y = 0; y <= _config.RowCount; y++)
                {
                    _tempVector3.x = 0;
                    _tempVector3.y = y;
                    Vector3 orginCenter = StartPoint + _tempVector3;
                    _tempVector3.x = _bounds.size.x;
                    Vector3 yLineEnd = StartPoint + _tempVector3;
                    GL.Vertex(orginCenter);
                    GL.Vertex(yLineEnd);
                }
            }

            if (_groundVisible)
            {
                // The start line is vertical at x 0 in the start colour and is drawn only when
                // _groundVisible is set.
                GL.Color(_startLineColor);

                _tempVector3.x = 0;
                _tempVector3.y = 0;
                Vector3 lineStart = StartPoint + _tempVector3;

                _tempVector3.y = _bounds.size.y;
                Vector3 lineEnd = StartPoint + _tempVector3;

                GL.Vertex(lineStart);
                GL.Vertex(lineEnd);


                // The ground line is horizontal at y GroundLineRow and spans the full width.
                _tempVector3.y = _config.GroundLineRow;
                _tempVector3.x = 0;

                //画地面线
                GL.Color(_groundLineColor);
                GL.Vertex(StartPoint + _tempVector3);

                _tempVector3.x = _bounds.size.x;
                GL.Vertex(StartPoint + _tempVector3);

            }
            GL.End();
            GL.PopMatrix();
        }

        /// <summary>
        /// 显隐变动
        /// </summary>
        /// <param name="visible">是否显示</param>
        public void SetGroundVisible(bool visible)
        {
            // Takes effect on the next OnRenderObject.
            _groundVisible = visible;
        }


        public void SetRefGridVisible(bool visible)
        {
            _gridVisible = visible;
        }
        #endregion
    }
}
