namespace UgcCore.StageCore
{
    using GameApplicationCore;
    using ObjectCore.Layer;
    using UnityEngine;

    /// <summary>
    /// 舞台静态配置
    /// </summary>
    public sealed class StageConfig : GameApplicationModuleData
    {
        /// <summary>
        /// 静态层级数据
        /// </summary>
        public ObjectLayerData[] LayerDatas;

        /// <summary>
        /// 编辑区域
        /// </summary>
        public Rect ViewArea;

        /// <summary>
        /// 默认线条Shader
        /// </summary>
        public Shader LineShader;

        /// <summary>
        /// 默认的面片Shader
        /// </summary>
        public Shader FillShader;

        /// <summary>
        /// 参考格边长
        /// </summary>
        public float SideLength;

        /// <summary>
        /// 参考行数
        /// </summary>
        private int _rowCount;

        /// <summary>
        /// 起始参考列数
        /// </summary>
        public int DefaultColumnCount;

        /// <summary>
        /// 最大列数
        /// </summary>
        public int MaxColumnCount;

        /// <summary>
        /// 起始展示参考列数
        /// </summary>
        public int DefaultStartColumn;

        /// <summary>
        /// 地面行数
        /// </summary>
        public int GroundRow;

        /// <summary>
        /// 舞台左边迁徙区域
        /// </summary>
        private float _stageLeftPad;

        /// <summary>
        /// 舞台下面留白
        /// </summary>
        public float StageBottomPad;

        /// <summary>
        /// 出生点
        /// </summary>
        private Vector2 _playBornPoint;

        /// <summary>
        /// 舞台编辑器高度
        /// </summary>
        private float _height;

        /// <summary>
        /// 对象选中颜色
        /// </summary>
        public Color ObjectSelectionColor = Color.green;

        /// <summary>
        /// 默认地面编号
        /// </summary>
        public int DefaultGroundNumber = 50;

        /// <summary>
        /// 参考格中心
        /// </summary>
        public Vector3 HalfGridSize
        {
            // Both properties are set only by the constructor and do not follow SideLength.
            get;
        }

        public Vector3 GridSize
        {
            get;
        }

        /// <summary>
        /// 参考行数
        /// </summary>
        public int RowCount
        {
            get => _rowCount;
            set
            {
                _rowCount = value;
                // The height is computed from SideLength at the moment of setting, so SideLength
                // should be set first.
                _height = value * SideLength;
            }
        }

        /// <summary>
        /// 舞台左边迁徙区域，不可小于区域左端
        /// </summary>
        public float StageLeftPad
        {
            get
            {
                // The pad is never less than the view area's left edge.
                return Mathf.Max(ViewArea.x, _stageLeftPad);
            }
            set => _stageLeftPad = value;
        }

        /// <summary>
        /// 出生点
        /// </summary>
        public Vector2 PlayBornPoint
        {
            get => _playBornPoint;
            set
            {
                // Only values below GroundRow are raised to it; values above RowCount pass through
                // unchanged.
                if (value.y < GroundRow)
                {
                    value.y = Mathf.Clamp(value.y, GroundRow, RowCount);
                }

                _playBornPoint = value;
            }
        }

        public StageConfig()
        {
            // Both are Vector2 values stored into Vector3, so z is 0.
            GridSize = Vector2.one;
            SideLength = 1f;
            HalfGridSize = new Vector2(0.5f, 0.5f);
            DefaultStartColumn = 0;
            GroundRow = 2;
            // RowCount and DefaultColumnCount have no default here and stay 0 until set.
            MaxColumnCount = 3000;
        }

        public float GetStageHeight()
        {
            return _height;
        }
    }
}
