/*
 * Holds the fields shared by audio records: a file name, a content hash, a length and a size. Its
 * helpers derive the extension, the stored file name (hash plus extension) and the lookup key
 * (name, underscore, hash) that the audio manager searches and parses.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace UgcCore.Enums
{
    [Serializable]
    public abstract class AudioInfoBase
    {

        public String Name = "Default.mp3";
        public String Md5  = "ee86de50abfc0e4a69561c9d3555b15a";
        

        public int Length;
        
        public long Size;
        
        public virtual long AudioResourceId { get; set; }

        public virtual String GetExtension()
        {
            return System.IO.Path.GetExtension(Name);
        }

        public virtual String GetNameWithoutExtension()
        {
            return System.IO.Path.GetFileNameWithoutExtension(Name);
        }

        /// <summary>
        /// Example: Name song.mp3 gives the hash followed by .mp3.
        /// </summary>
        public virtual String GetMd5FullName()
        {
            return Md5 + GetExtension();
        }

        public virtual String GetKey()
        {
            return this.Name + "_" + this.Md5;
        }

        public string GetTimeFormatString()
        {
            // Length is divided by 1000 with integer division before formatting, so 61999 becomes
            // 61.
            return UgcCore.Utils.TimeUtil.GetTimeFormat(this.Length / 1000);
        }
    }
}
