/*
 * Audio playback contract implemented by Audio: load by file name, wait for AudioLoaded, then play
 * with an optional time window. Volume, looping and sample queries are also part of it.
 */
using System;
using UgcCore.AudioCore;
#pragma warning disable CS1591

namespace UgcCore.Interfaces
{
    public interface IAudioPlay
    {
        /// <summary>
        /// Audio raises it with the file name, or with an empty string on failure.
        /// </summary>
        event Action<string> AudioLoaded;
        event Action AudioPlayEndEvent;
        void LoadAudio(string fileName, string path = null);
        bool PlayLoadedAudio(float startTime = 0.0f, float endTime = 0.0f, bool isLoop = false);
        float GetPlayedTime();
        void Stop();
        void Pause();
        void Replay();
        float GetLoadedAudioLength();
        void SetVolume(float volume);
        float GetVolume();
        bool IsPlaying();
        float GetRms(int sampleSize = 2048);
        void SetLooping(bool isLoop);
        void GetOutputData(float[] sample, int channel);
        AudioInfo GetAudioInfo(int channel);
    }
}
