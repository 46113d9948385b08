/*
 * Adds a singer and a file path to the shared audio record fields.
 */
using System;

namespace UgcCore.Enums
{
    [Serializable]
    public class AudioDetailInfo : AudioInfoBase
    {
        public string Singer;
        public string Path;
    }
}
