/*
 * Serializable entry for one custom model, exposing its raw fields through the read-only
 * ICustomModelItem properties. Image paths are built on each access by prefixing a subfolder to
 * the stored file name and passing it to GameConfigData.GetImageRootPath.
 */
using Script.Manager.Level;
using UnityEngine;

namespace Script.Manager.Config.ConfigData {
    [System.Serializable]
    public class CustomModelItem : ICustomModelItem {
        public LevelModeSupport levelMode = LevelModeSupport.None;
        public int id;
        public ModelType type;
        public string name;
        public int width;
        public int height;
        public int frameWidth;
        public int offsetX;
        public int offsetY;
        public string icon;
        public string frame;
        public int relativeId;
        public string mask;
        public string matte;
        public bool isAllowUse;

        public int ID => id;
        public string IconPath => GameConfigData.GetImageRootPath("thumb/" + icon);
        /// <summary>
        /// Formats the dimensions as width, an x, then height: width 128 and height 64 give
        /// "128x64".
        /// </summary>
        public string Size => width.ToString() + "x" + height.ToString();
        public string FramePath => GameConfigData.GetImageRootPath("custom/" + frame);
        /// <summary>
        /// MashPath is built from the mask field and sits under the custom folder, like FramePath
        /// and MattePath.
        /// </summary>
        public string MashPath => GameConfigData.GetImageRootPath("custom/" + mask);
        public string MattePath => GameConfigData.GetImageRootPath("custom/" + matte);
        public int RelativeID => relativeId;
        public ModelType Type => type;
        public int Width => width;
        public int Height => height;
        public int FrameWidth => frameWidth;
        public int OffsetX => offsetX;
        public int OffsetY => offsetY;
        public bool IsAllowUse => isAllowUse;

    }
}
