/*
 * Plain data for one music list entry: resource id, list index, display name, duration, file path,
 * lookup key, MD5, file type and favorite flag. The remote subclass adds the account id, creator
 * and resource URL.
 */
using Script.Manager.GameAudio;

namespace Script.UILogic.MusicSelect
{
  
    public class MusicItemData : IMusicItemData
    {
        public long ResourceId { get; set; }
        
        public int Index { get; set; }
        
        public string Name { get; set; }

        public long Duration { get; set; }
        
        public string Path { get; set; }

        /// <summary>
        /// MusicSelectPanel builds this from the file name, an underscore and the MD5. Lookups,
        /// confirmation and deletion go by it.
        /// </summary>
        public string Key { get; set; }

        public string MD5 { get; set; }

        public AudioFileInfoType AudioType { get; set; }

        public bool favorite { get; set; }
    }

    public class RemoteMusicItemData : MusicItemData
    {
        public long accId { get; set; }
        public string creator { get; set; }
        public string resourceUrl_1 { get; set; }
    }



}
