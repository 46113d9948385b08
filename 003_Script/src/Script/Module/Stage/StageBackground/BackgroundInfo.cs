/*
 * Settings for a custom background image: horizontal speed, scale and image names. Equals compares
 * scale and speed exactly, then the names in order after trimming, so "a.png " matches "a.png" but
 * the same names in a different order do not.
 */
using System.Collections.Generic;

namespace Script.Module.Stage.StageBackground
{
    public class BackgroundInfo
    
    {
        public float HSpeed;
        public float Scale = 1.0f;
        public List<string> ImageName;

        public bool Equals(BackgroundInfo info)
        {
            if (info == null) return false;
            if (!info.Scale.Equals(Scale)) return false;
            if (!info.HSpeed.Equals(HSpeed))
                return false;

            // A missing image list only matches another missing one.
            if (info.ImageName == null || ImageName == null)
                return info.ImageName == ImageName;
            if (info.ImageName.Count != ImageName.Count)
                return false;

            for (var i = 0; i < ImageName.Count; i++)
            {
                if (ImageName[i].Trim() != info.ImageName[i].Trim())
                    return false;
            }
            return true;
        }
    }
}
