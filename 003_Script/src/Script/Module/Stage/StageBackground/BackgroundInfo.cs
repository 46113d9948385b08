using System.Collections.Generic;

namespace Script.Module.Stage.StageBackground
{
    public class BackgroundInfo
    
    {
        /// <summary>
        /// Equality looks at speed, scale and the image names, ignoring spaces at either end.
        /// </summary>
        public float HSpeed;
        public float Scale = 1.0f;
        public List<string> ImageName;

        public bool Equals(BackgroundInfo info)
        {
            if (info == null) return false;
            if (!info.Scale.Equals(Scale)) return false;
            if (!info.HSpeed.Equals(HSpeed))
                return false;

            // Fails when ImageName is null on either side.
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
