/*
 * Settings for the reference grid gizmo: one-unit cells with black lines, a green ground line and
 * a red start line by default, a fixed depth of 50, and row values read from the stage config.
 */
using UgcCore.GameApplicationCore;
using UnityEngine;

namespace UgcCore.StageCore.Gizmos.Data
{
    public sealed class RefGridConfig
    {
        public RefGridConfig()
        {
            GridWidth = 1;
            GridHeight = 1;
            GridColor = Color.black;;
            GroundLineColor = Color.green;
            StartLineColor = Color.red;
        }
        public float GridWidth { get; set; }
        public float GridHeight { get; set; }
        public int Depth { get => 50; }
        public Color GridColor { get; set; }
        public Color GroundLineColor { get; set; }
        public Color StartLineColor { get; set; }
        /// <summary>
        /// Read from the current application's config on every access, so these values follow
        /// config changes and require an application to exist.
        /// </summary>
        public int RowCount =>  GameApplication.CurrentApplication.GameApplicationConfig.StageConfigData.RowCount;
        public int GroundLineRow => GameApplication.CurrentApplication.GameApplicationConfig.StageConfigData.GroundRow;

        public int ColumnCount { get; internal set; }
    }
}
