// Stand-in for the Unity engine (UnityEngine): audio, animation, particles, microphone and webcam. No sound is played
// and nothing is animated on screen: an AudioSource keeps its clip and advances its playback time while playing (the
// game reads it) and notes each clip it starts with its volume (the host's `sounds` line), the others keep the values
// set on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioClip : Object
    {
        float[] m_Data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[lengthSamples * channels] };
        }
        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++) { int j = offsetSamples * channels + i; data[i] = j < m_Data.Length ? m_Data[j] : 0f; }
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length && offsetSamples * channels + i < m_Data.Length; i++) m_Data[offsetSamples * channels + i] = data[i];
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> s_Playing = new List<AudioSource>();
        static readonly List<string> s_Started = new List<string>();
        float m_Time;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get { return m_Time; } set { m_Time = clip != null ? Mathf.Clamp(value, 0f, clip.length) : 0f; } }
        public int timeSamples { get { return clip != null ? (int)(m_Time * clip.frequency) : 0; } set { if (clip != null) m_Time = (float)value / clip.frequency; } }
        /// <summary>
        /// The delay is ignored in this stub and the clip starts at once, while Unity starts
        /// playback only after the delay.
        /// </summary>
        public void Play() { if (clip == null) return; Started(clip, volume); isPlaying = true; if (!s_Playing.Contains(this)) s_Playing.Add(this); }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) Started(c, volume * volumeScale); }
        public void Stop() { isPlaying = false; m_Time = 0f; s_Playing.Remove(this); }
        public void Pause() { isPlaying = false; s_Playing.Remove(this); }
        public void UnPause() { if (clip != null) { isPlaying = true; if (!s_Playing.Contains(this)) s_Playing.Add(this); } }
        /// <summary>
        /// The body is empty in this stub, so nothing plays and the clip is not noted among the
        /// started clips, while Unity plays it from a temporary object at the given position.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        /// <summary>
        /// Both buffers always come back all zero in this stub, while Unity fills them with the
        /// source's current output or spectrum.
        /// </summary>
        public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }

        static void Started(AudioClip c, float v) { s_Started.Add(c.name + " volume " + v.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)); }

        /// <summary>The clips started since the last call, each with its volume.</summary>
        internal static string[] TakeStarted() { string[] started = s_Started.ToArray(); s_Started.Clear(); return started; }

        internal static void TickAll(float deltaTime)
        {
            foreach (AudioSource s in s_Playing.ToList())
            {
                if (s == null || s.clip == null) { s_Playing.Remove(s); continue; }
                if (!s.isActiveAndEnabled) continue;
                s.m_Time += deltaTime * s.pitch;
                if (s.m_Time >= s.clip.length)
                {
                    if (s.loop && s.clip.length > 0f) s.m_Time %= s.clip.length;
                    else { s.m_Time = 0f; s.isPlaying = false; s_Playing.Remove(s); }
                }
            }
        }
    }
    public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }
    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public static class Microphone
    {
        public static string[] devices { get { return new string[0]; } }
        /// <summary>
        /// No microphone exists in this stub: there are no devices and Start gives null, while
        /// Unity returns a clip that is filled from the device.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) { return null; }
        public static void End(string deviceName) { }
        public static bool IsRecording(string deviceName) { return false; }
        public static int GetPosition(string deviceName) { return 0; }
    }

    public struct WebCamDevice
    {
        public string name { get; set; }
        public bool isFrontFacing { get; set; }
    }
    public sealed class WebCamTexture : Texture
    {
        public WebCamTexture() { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) { this.deviceName = deviceName; width = requestedWidth; height = requestedHeight; }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) : this(deviceName, requestedWidth, requestedHeight) { }
        public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }
        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        public int videoRotationAngle { get { return 0; } }
        public bool videoVerticallyMirrored { get { return false; } }
        /// <summary>
        /// Play does nothing in this stub, so isPlaying stays false and the pixel arrays stay
        /// blank, while Unity starts the camera feed.
        /// </summary>
        public void Play() { }
        public void Stop() { isPlaying = false; }
        public void Pause() { }
        public Color32[] GetPixels32() { return new Color32[Math.Max(0, width * height)]; }
        public Color[] GetPixels() { return new Color[Math.Max(0, width * height)]; }
    }

    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_Time;
        public float normalizedTime { get { return m_Time; } }
        /// <summary>
        /// The length is always 1 in this stub, so normalizedTime counts seconds since Play, scaled
        /// by speed, and passes 1 after one second whatever the clip's length. Unity divides by the
        /// real state length.
        /// </summary>
        public float length { get { return 1f; } }
        public float speed { get { return 1f; } }
        public bool loop { get { return false; } }
        public int shortNameHash { get { return m_Hash; } }
        public int fullPathHash { get { return m_Hash; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == m_Hash; }
    }
    public class RuntimeAnimatorController : Object { }
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        int m_State;
        float m_StateStart;
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool isInitialized { get { return true; } }
        public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name ?? "") h = h * 31 + c; return h; } }
        /// <summary>
        /// Triggers are never consumed by a transition in this stub and stay set until ResetTrigger
        /// or Rebind, while Unity clears them when a transition uses them.
        /// </summary>
        public void SetTrigger(string name) { m_Params[StringToHash(name)] = true; }
        public void SetTrigger(int id) { m_Params[id] = true; }
        public void ResetTrigger(string name) { m_Params.Remove(StringToHash(name)); }
        public void SetBool(string name, bool value) { m_Params[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_Params[id] = value; }
        public bool GetBool(string name) { return m_Params.TryGetValue(StringToHash(name), out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { m_Params[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { m_Params[id] = value; }
        public int GetInteger(string name) { return m_Params.TryGetValue(StringToHash(name), out object v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { m_Params[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { m_Params[id] = value; }
        public float GetFloat(string name) { return m_Params.TryGetValue(StringToHash(name), out object v) && v is float f ? f : 0f; }
        public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        /// <summary>
        /// The layer is ignored in this stub and a single current state is shared by all layers,
        /// while Unity keeps a state per layer.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { m_State = stateNameHash; m_StateStart = Time.time - normalizedTime; }
        /// <summary>No blending here: a cross-fade switches to the state at once.</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
        /// <summary>An offset of -Infinity (Unity's default: keep the current time) starts the state from its beginning here.</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
            Play(stateName, layer, float.IsInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset);
        }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { Play(stateName); }
        public void PlayInFixedTime(string stateName, int layer, float fixedTime) { Play(stateName, layer, fixedTime); }
        /// <summary>Transitions finish at once here, so there is never a next state (its hash is 0, as Unity gives outside a transition).</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public void Rebind() { m_Params.Clear(); }
        public void Update(float deltaTime) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_Hash = m_State, m_Time = (Time.time - m_StateStart) * speed }; }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }
    public sealed class AnimationState
    {
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float length { get; set; }
        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }
    }
    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        public AnimationClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public WrapMode wrapMode { get; set; }
        public bool playAutomatically { get; set; } = true;
        public AnimationState this[string name] { get { if (!m_States.TryGetValue(name, out AnimationState s)) m_States[name] = s = new AnimationState { name = name }; return s; } }
        public bool Play() { isPlaying = clip != null; return isPlaying; }
        /// <summary>
        /// Any name starts playing in this stub and returns true, while Unity returns false when no
        /// animation has that name. IsPlaying also ignores the name.
        /// </summary>
        public bool Play(string animation) { isPlaying = true; return true; }
        public bool Play(string animation, PlayMode mode) { return Play(animation); }
        public void Stop() { isPlaying = false; }
        public void Stop(string name) { isPlaying = false; }
        public bool IsPlaying(string name) { return isPlaying; }
        public void Sample() { }
        public void AddClip(AnimationClip c, string newName) { this[newName].clip = c; }
        public System.Collections.IEnumerator GetEnumerator() { return m_States.Values.GetEnumerator(); }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys { get; set; } = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) { return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd)); }
        /// <summary>
        /// This stub gives a straight line, while Unity's EaseInOut eases in and out with flat
        /// tangents at both ends.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) { return Linear(timeStart, valueStart, timeEnd, valueEnd); }
        public int length { get { return keys.Length; } }
        /// <summary>Piecewise-linear evaluation between the keys.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            return keys[keys.Length - 1].value;
        }
        public int AddKey(float time, float value) { var l = keys.ToList(); l.Add(new Keyframe(time, value)); keys = l.OrderBy(k => k.time).ToArray(); return Array.FindIndex(keys, k => k.time == time); }
    }
    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemShapeType { Sphere = 0, Box = 5, Mesh = 6, MeshRenderer = 13 }
    public struct ParticleSystemMinMaxCurve
    {
        public float constant { get; set; }
        public ParticleSystemMinMaxCurve(float constant) { this.constant = constant; }
        public static implicit operator ParticleSystemMinMaxCurve(float constant) { return new ParticleSystemMinMaxCurve(constant); }
    }
    public struct ParticleSystemMinMaxGradient
    {
        public Color color { get; set; }
        public ParticleSystemMinMaxGradient(Color color) { this.color = color; }
        public static implicit operator ParticleSystemMinMaxGradient(Color color) { return new ParticleSystemMinMaxGradient(color); }
    }
    public sealed class ParticleSystemRenderer : Renderer { }
    public sealed class ParticleSystem : Component
    {
        internal class Settings
        {
            public float duration = 5f, startDelayMultiplier, startLifetimeMultiplier = 5f, startSpeedMultiplier = 5f, startSizeMultiplier = 1f, simulationSpeed = 1f;
            public bool loop = true, playOnAwake = true;
            public ParticleSystemMinMaxCurve startDelay, startLifetime, startSpeed, startSize;
            public ParticleSystemMinMaxGradient startColor = Color.white;
            public ParticleSystemSimulationSpace simulationSpace;
            public int maxParticles = 1000;
            public ParticleSystemShapeType shapeType;
            public MeshRenderer meshRenderer;
            public float radius = 1f;
            public Vector3 scale = Vector3.one;
            public bool emissionEnabled = true;
            public ParticleSystemMinMaxCurve rateOverTime;
        }
        internal readonly Settings m_Settings = new Settings();
        public struct MainModule
        {
            internal Settings s;
            public float duration { get { return s.duration; } set { s.duration = value; } }
            public bool loop { get { return s.loop; } set { s.loop = value; } }
            public bool playOnAwake { get { return s.playOnAwake; } set { s.playOnAwake = value; } }
            public ParticleSystemMinMaxCurve startDelay { get { return s.startDelay; } set { s.startDelay = value; } }
            public float startDelayMultiplier { get { return s.startDelayMultiplier; } set { s.startDelayMultiplier = value; } }
            public ParticleSystemMinMaxCurve startLifetime { get { return s.startLifetime; } set { s.startLifetime = value; } }
            public float startLifetimeMultiplier { get { return s.startLifetimeMultiplier; } set { s.startLifetimeMultiplier = value; } }
            public ParticleSystemMinMaxCurve startSpeed { get { return s.startSpeed; } set { s.startSpeed = value; } }
            public float startSpeedMultiplier { get { return s.startSpeedMultiplier; } set { s.startSpeedMultiplier = value; } }
            public ParticleSystemMinMaxCurve startSize { get { return s.startSize; } set { s.startSize = value; } }
            public float startSizeMultiplier { get { return s.startSizeMultiplier; } set { s.startSizeMultiplier = value; } }
            public ParticleSystemMinMaxGradient startColor { get { return s.startColor; } set { s.startColor = value; } }
            public float simulationSpeed { get { return s.simulationSpeed; } set { s.simulationSpeed = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return s.simulationSpace; } set { s.simulationSpace = value; } }
            public int maxParticles { get { return s.maxParticles; } set { s.maxParticles = value; } }
        }
        public struct ShapeModule
        {
            internal Settings s;
            public ParticleSystemShapeType shapeType { get { return s.shapeType; } set { s.shapeType = value; } }
            public MeshRenderer meshRenderer { get { return s.meshRenderer; } set { s.meshRenderer = value; } }
            public float radius { get { return s.radius; } set { s.radius = value; } }
            public Vector3 scale { get { return s.scale; } set { s.scale = value; } }
        }
        public struct EmissionModule
        {
            internal Settings s;
            public bool enabled { get { return s.emissionEnabled; } set { s.emissionEnabled = value; } }
            public ParticleSystemMinMaxCurve rateOverTime { get { return s.rateOverTime; } set { s.rateOverTime = value; } }
        }
        public MainModule main { get { return new MainModule { s = m_Settings }; } }
        public ShapeModule shape { get { return new ShapeModule { s = m_Settings }; } }
        public EmissionModule emission { get { return new EmissionModule { s = m_Settings }; } }
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public bool isPaused { get; private set; }
        public bool isEmitting { get { return isPlaying; } }
        /// <summary>
        /// Particles are never created in this stub, so the count is always 0, and Emit, Simulate
        /// and Clear do nothing.
        /// </summary>
        public int particleCount { get { return 0; } }
        public float time { get; set; }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { isPlaying = true; isPaused = false; if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { isPlaying = false; if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { Stop(withChildren); }
        public void Pause() { Pause(true); }
        /// <summary>
        /// Children are not paused here even when withChildren is true, while Unity pauses them as
        /// well.
        /// </summary>
        public void Pause(bool withChildren) { isPaused = true; isPlaying = false; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
        public void Emit(int count) { }
        /// <summary>
        /// This is true only while playing in this stub, while Unity stays true after Stop until
        /// the last particle dies.
        /// </summary>
        public bool IsAlive() { return isPlaying; }
        public bool IsAlive(bool withChildren) { return isPlaying; }
        IEnumerable<ParticleSystem> Children() { return GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is accepted and true is returned in this stub, while Unity returns false for a
        /// parameter that is not exposed. GetFloat gives false for a name that has never been set.
        /// </summary>
        public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_Values.TryGetValue(name, out value); }
        public AudioMixerGroup[] FindMatchingGroups(string subPath) { return new AudioMixerGroup[0]; }
    }
}
