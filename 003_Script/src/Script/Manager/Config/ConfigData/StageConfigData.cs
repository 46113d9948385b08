/*
 * Holds stage editor settings as inspector-edited fields on a ConfigObject, covering grid size,
 * reference line colors, camera and padding values, and default player physics for each mode.
 * LayerDatas is marked NonSerialized, so Unity does not store it in the asset, and it always holds
 * the five layers written here.
 */
using System;
using UnityEngine;
using UgcCore.ObjectCore.Layer;

namespace Script.Manager.Config.ConfigData
{
    public class StageConfigData : ConfigObject
    {
        /// <summary>
        /// Layers run from Index 2 down to -2, and Depth shrinks from 15 to 0 along the way. Text
        /// and Top share Depth 0 and are told apart only by Index.
        /// </summary>
        [Header("物体逻辑层级")] [NonSerialized] public ObjectLayerData[] LayerDatas =
        {
            new ObjectLayerData() {Index = 2, Name = "Bottom", Depth = 15},
            new ObjectLayerData() {Index = 1, Name = "Decoration", Depth = 10},
            new ObjectLayerData() {Index = 0, Name = "Objects", Depth = 5},
            new ObjectLayerData() {Index = -1, Name = "Text", Depth = 0},
            new ObjectLayerData() {Index = -2, Name = "Top", Depth = 0},
        };

        [Header("默认的网格的最大列数")] public int MaxColumn = 300;

        [Header("默认的网格的行数")] public int Row = 20;

        [Header("默认的网格列数")] public int DefaultColumnCount = 210;

        [Header("默认的地块数量")] public int DefaultGroundNumber = 50;

        [Header("网格参考线颜色")] public Color RefGridColor = Color.black;

        [Header("网格参考线尺寸")] public Vector2 GridSize = Vector2.one;

        [Header("地面线距离舞台最下边有几个格子距离")] public int GroundLineRow = 2;

        [Header("地面参考线的颜色")] public Color GroundLineColor = Color.yellow;

        [Header("音乐参考线的颜色")] public Color MusicProgressBarColor = Color.cyan;

        [Header("选中物体框颜色")] public Color ObjectSelectionColor = Color.green;

        [Header("音乐参考线的粗细")] public float MusicProgressBarWidth = 0.14f;

        /// <summary>
        /// ViewArea and StageLeftPad have no initializer, so they are zero unless the asset sets
        /// them.
        /// </summary>
        [Header("锁定舞台视野区域")] public Rect ViewArea;

        [Header("摆放到最右端时，舞台扩展的格子数")] public int ExtendCount = 43;

        [Header("进入编辑模式时，舞台左边距离屏幕左边缘的距离")] public float StageLeftPad;

        [Header("进入编辑模式时，舞台底部距离屏幕下边缘的距离")] public float StageBottomPad = -2f;

        [Header("触发屏幕移动点距离起始点位置偏移")] public float TriggerCameraMoveOffset = 6.5f;

        [Header("每种模式下默认的角色物理配置")] public PhysicsPlayerSettings[] DefaultPlayerConfigs;
    }
}
