/*
 * Wraps a RefGridRenderer as a stage gizmo and keeps its column count in step with the view.
 * AddGizmosRenderer adds and initialises the renderer, then subscribes to the camera's move event
 * and the stage's right-edge event, and both handlers recalculate the columns. The visibility
 * setters simply forward to the renderer. _stage must already be set through SetStage when
 * AddGizmosRenderer runs, which Stage.AddGizmos does.
 */
using UgcCore.GameApplicationCore;
using UgcCore.StageCore.Gizmos.Data;
using UgcCore.StageCore.Gizmos.Renderer;

namespace UgcCore.StageCore.Gizmos
{
    /// <summary>
    /// 舞台网格图形控件
    /// </summary>
    public sealed class StageGizmosRefGrid : StageGizmosBase
    {
        #region 成员变量

        /// <summary>
        /// 网格数据
        /// </summary>
        private readonly RefGridConfig _config;

        /// <summary>
        /// 渲染器
        /// </summary>
        private RefGridRenderer _refGridRenderer;

        #endregion

        public StageGizmosRefGrid(RefGridConfig config)
        {
            this._config = config;
        }

        /// <summary>
        /// 最右编辑界线改变事件
        /// </summary>
        private void OnViewRightEdgeChanged()
        {
           this.UpdateGrid();
        }

        /// <summary>
        /// 页面改变事件处理
        /// </summary>
        private void OnCameraMove()
        {
            this.UpdateGrid();
        }

        public override string GetGizmosName()
        {
            return "RefGrid";
        }

        /// <summary>
        /// 添加图形渲染
        /// </summary>
        public override void AddGizmosRenderer(UnityEngine.GameObject gameObject)
        {
            base.AddGizmosRenderer(gameObject);
            // The new GameObject is active, so the renderer's Awake has run before Init is called.
            _refGridRenderer = gameObject.AddComponent<RefGridRenderer>();
            _refGridRenderer.Init(_config);
            GameApplication.CurrentApplication.AppCamera.CameraMoveEvent += this.OnCameraMove;
            _stage.ViewRightEdgeChangedEvent += this.OnViewRightEdgeChanged;
        }

        public void UpdateGrid()
        {
            // Needs AddGizmosRenderer to have run first; until then _refGridRenderer is null.
            this._refGridRenderer.RecalculateColumn();
        }

        public void SetGroundVisible(bool visible)
        {

            this._refGridRenderer.SetGroundVisible(visible);
        }

        public void SetRefGridVisible(bool visible)
        {

            this._refGridRenderer.SetRefGridVisible(visible);
        }
    }
}
