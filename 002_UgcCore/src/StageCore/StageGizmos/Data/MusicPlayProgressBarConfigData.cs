/*
 * Progress bar line settings, which default to cyan and a width of 0.14.
 */
using UnityEngine;

namespace UgcCore.StageCore.StageGizmos.Data
{
    public class MusicPlayProgressBarConfigData
    {
        public Color LineColor;
        public float Width;

        public MusicPlayProgressBarConfigData()
        {
            LineColor = Color.cyan;
            Width = 0.14f;
        }
    }
}
