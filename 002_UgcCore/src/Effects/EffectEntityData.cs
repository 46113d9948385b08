/*
 * Describes where an effect lives; GetSourcePath joins the folder and file name with the platform
 * path separator.
 */
using System.IO;

namespace UgcCore.Effects
{
    public class EffectEntityData
    {
        public string SourceName;
        public string SourcePath;

        public string GetSourcePath()
        {
            return Path.Combine(SourcePath, SourceName);
        }
    }
}
