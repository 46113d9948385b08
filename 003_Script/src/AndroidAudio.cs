/*
 * Implements IAudioPlay by forwarding every playback, volume, looping and position call to a
 * MobileMusic component that the constructor creates on a new GameObject. MobileMusic's
 * load-complete and playback-end events are relayed through AudioLoaded and AudioPlayEndEvent.
 * LoadAudio resolves a directory, remembers it in _audioPath and hands the combined file path to
 * MobileMusic.
 */
using System;
using System.IO;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using UgcCore.AudioCore;
using UgcCore.Interfaces;
using UnityEngine;
using Script.Mobile;


/// <summary>
/// Android直接播放音乐
/// </summary>
public class AndroidAudio : IAudioPlay {

    public event Action<string> AudioLoaded = null;
    public event Action AudioPlayEndEvent = null;
    MobileMusic mobileMusic;
    string _audioPath;

    public AndroidAudio()
    {
        // Each AndroidAudio builds its own GameObject and MobileMusic, so the events subscribed
        // below reach only this wrapper.
        mobileMusic = new GameObject("mobilemusic").AddComponent<MobileMusic>();
        mobileMusic.AudioLoadedCompleteEvent += MusicLoadComplete;
        mobileMusic.AudioCompleteEvent += AudioEnd;
    }

    private void MusicLoadComplete(string obj)
    {
       
            AudioLoaded?.Invoke(obj);
        
            
    }

    /// <summary>
    /// The string MobileMusic supplies is dropped because AudioPlayEndEvent takes no arguments, and
    /// the null check skips raising when nobody has subscribed.
    /// </summary>
    private void AudioEnd(string obj)
    {
        if (AudioPlayEndEvent != null)
        {
            AudioPlayEndEvent();
        }
    }

    public float GetLoadedAudioLength()
    {
        return mobileMusic.GetCurrentMusicLength();
    }

    public float GetPlayedTime()
    {
        return mobileMusic.GetCurrentPosition();
    }

    public float GetRms(int sampleSize = 2048)
    {
        return 1;
    }

    public float GetVolume()
    {
        return mobileMusic.GetCurrentVolume();
    }

    public bool IsPlaying()
    {
        return mobileMusic.IsPlaying();
    }

    public void LoadAudio(string fileName, string path = null)
    {
        // A null or empty path falls back to the configured audio root. For example,
        // LoadAudio("a.mp3") with root R loads Path.Combine(R, "a.mp3"), while an explicit path P
        // loads Path.Combine(P, "a.mp3").
        _audioPath = string.IsNullOrEmpty(path) ? GameManager.GetInstance().GetApplication().GameApplicationConfig
            .GameResourceConfigData.AudioRootPath : path;
        
        mobileMusic.LoadMuisc(Path.Combine(_audioPath, fileName));
    }

    public void Pause()
    {
        mobileMusic.PauseMusic();
    }

    public bool PlayLoadedAudio(float startTime = 0, float endTime = 0, bool isLoop = false)
    {
        mobileMusic.PlayCurrentMusic(startTime, endTime,isLoop);
       
        // Returns true without asking MobileMusic whether playback started.
        return true;
    }

    public void Replay()
    {
        mobileMusic.Replay();
    }

    public void SetVolume(float volume)
    {
        mobileMusic.SetVolume(volume);
    }

    public void SetLooping(bool isLoop)
    {

        mobileMusic.SetLooping(isLoop);
    }

    public void Stop()
    {
        mobileMusic.StopMusic();
       
    }

    public void GetOutputData(float[] sample, int channel)
    {
       sample = new float[1024];
    }

    public AudioInfo GetAudioInfo(int channel)
    {
        return null;
    }
}
