/*
 * Holds a clip's interleaved samples, its channel count and its sample rate.
 */
using UnityEngine;
#pragma warning disable CS1591

namespace UgcCore.AudioCore
{
    public class AudioInfo
    {
        public int Channels; // 音频通道数
        public int Frequency; // 音频频率
        public float[] Data; // 采样数据
    }
}
