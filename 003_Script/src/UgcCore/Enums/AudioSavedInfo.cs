/*
 * Describes a saved audio record. It adds to the base fields an owner id, a resource URL, a
 * creator, a favorite value, a play window and the store type, which decides where the audio
 * manager saves and searches for the file. The four attributed fields are left out of serialized
 * JSON while they hold their default value, such as 0 or null.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Script.Manager.GameAudio;

namespace UgcCore.Enums
{
    [Serializable]
    public class AudioSavedInfo : AudioInfoBase
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long accId;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string resourceUrl_1;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string creator;


        [JsonProperty(NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int favorite;

        public float StartTime;
        public float EndTime;
        
        /// <summary>
        /// Internal unless it is set, so a record with no type goes to the select store.
        /// </summary>
        public AudioFileInfoType AudioFileType = AudioFileInfoType.Internal;

        /// <summary>
        /// Length of the play window, floored at zero: StartTime 5 with EndTime 3 gives 0, and
        /// StartTime 2 with EndTime 9.5 gives 7.5.
        /// </summary>
        public float GetMusicTime()
        {
            return Mathf.Max(0, EndTime - StartTime);
        }

        public void SetAudioFileType(AudioFileInfoType type)
        {
            this.AudioFileType = type;
        }

        /// <summary>
        /// Every field is a value or a string, so a member-wise copy shares nothing that can change.
        /// </summary>
        public AudioSavedInfo DeepClone()
        {
            return (AudioSavedInfo)MemberwiseClone();
        }
    }
}
