/*
 * Provides screen and audio-driven visual effects. Camera shake moves the camera container through
 * random offsets one after another with tweens, and the background colour is faded by tweening
 * this singleton's backgroundColor property, which forwards to LevelManager. A low-resolution mode
 * renders the main camera into a half-size texture that a second camera shows on a full-view quad.
 * Twinkle effects pulse registered objects' scale and tint alpha from audio RMS or tap beats,
 * using one TwinkleComponent per settings object on a shared pool GameObject, enabled and
 * destroyed by level events.
 */
namespace PhysicsProject {
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Script.Manager.Game;
    using Script.Manager.Level;

    public class EffectManager {
        /// <summary>
        /// Lazily created on first access to instance and never reset, so every static helper that
        /// uses instance shares one object and its tween targets.
        /// </summary>
        static EffectManager _instance;

        public static EffectManager instance {
            get {
                if (_instance == null) {
                    _instance = new EffectManager();
                }

                return _instance;
            }
        }

        public Dictionary<string, Material> materials = new Dictionary<string, Material>();

        // Screen Color Effect Implementation
        public Color backgroundColor {
            // Forwards to LevelManager, so this property holds no colour of its own; ColorTo
            // tweens it by name, so it must keep the name "backgroundColor".
            get {
                return LevelManager.GetInstance().BackgroundColor;
            }
            set {
                LevelManager.GetInstance().BackgroundColorTo(value);
            }
        }

        // Screen Shake Effect Implementation
        public static void Shake(float power, float span, int times) {
            // Builds `times` random offsets within ±power on x and y, then appends zero so the
            // camera ends back at its rest position. For example, times 3 and span 0.05 gives four
            // legs and about 0.2 seconds of shaking.
            var cameraContainer = GameManager.GetInstance().GetApplication().AppCamera.GetCameraContainer();
            int currentRunningIdx = 0;
            var shakingPoints = new List<Vector3>();
            for (var i = 0; i < times; ++i) {
                var x = UnityEngine.Random.Range(-power, power);
                var y = UnityEngine.Random.Range(-power, power);
                var point = new Vector3(x, y);
                shakingPoints.Add(point);
            }
            shakingPoints.Add(Vector3.zero);
            // Starts the chain at index 0; each later leg begins from the previous tween's
            // onComplete, so the legs run one after another rather than all at once.
            ProcessShake(cameraContainer, shakingPoints, span, currentRunningIdx);
        }

        static void ProcessShake(GameObject target, List<Vector3> points, float span, int idx) {
            // Stops the chain once the final zero offset has been reached.
            if (idx >= points.Count) {
                return;
            }
            Go.to(target.transform, span, new GoTweenConfig().position(points[idx]).setEaseType(GoEaseType.SineInOut).onComplete(
                obj => {
                    // Moves on to the next point only after this leg finishes.
                    ProcessShake(target, points, span, ++idx);
                }
                ));
        }

        public static void StopShake() {
            var cameraContainer = GameManager.GetInstance().GetApplication().AppCamera.GetCameraContainer().transform;
            // Killing the tweens on the container's transform stops the current leg, and with it
            // the onComplete chain; the container stays wherever that leg left it.
            Go.killAllTweensWithTarget(cameraContainer);
        }

        public static void ColorTo(Color color, float duration) {
            // Kills any colour fade still running so two tweens never write backgroundColor at the
            // same time.
            Go.killAllTweensWithTarget(instance);

            // Durations under a millisecond set the colour directly instead of creating a tween;
            // zero and negative durations also take this path.
            if (duration < 0.001f) {
                instance.backgroundColor = color;
                return;
            }

            Go.to(instance, duration, new GoTweenConfig().colorProp("backgroundColor", color));
        }

        public static void StopColorAnimation() {
            Go.killAllTweensWithTarget(instance);
        }

        void HandleOnGameBegin() {
            // The low-resolution renderer is turned on only on mobile when the stored visual
            // quality equals the Low setting.
            if (Application.isMobilePlatform && GameSetting.VisualQuality() == (int)VisualQualityType.Low) {
                EnableLowResRenderer();
            }
        }

        void HandleOnGameExit() {
            if (Application.isMobilePlatform) {
                DisableLowResRenderer();
            }
        }

        RenderTexture lowResRenderTexture;
        Material material;
        GameObject gameObject;
        Camera camera;

        void InitLowResRenderer() {
            // Half the screen size in each dimension, so a quarter of the pixels. For example,
            // 1920x1080 gives a 960x540 texture with a 16-bit depth buffer.
            lowResRenderTexture = new RenderTexture(Screen.width / 2, Screen.height / 2, 16, RenderTextureFormat.Default);

            // Unlit material that shows the low-resolution texture unchanged on the quad.
            material = new Material(Shader.Find("Unlit/Texture")) {
                mainTexture = lowResRenderTexture
            };

            gameObject = new GameObject();
            // The display camera copies the main camera's settings but sees only LowResLayer, so
            // it draws just the quad, and its null target sends that image to the screen.
            camera = gameObject.AddComponent<Camera>();
            camera.CopyFrom(Camera.main);
            camera.cullingMask = LayerMask.GetMask("LowResLayer");
            camera.targetTexture = null;

            GameObject quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
            quad.transform.parent = gameObject.transform;
            // Puts the quad one unit in front of the display camera along its local z so it lies
            // inside the camera's view.
            quad.transform.localPosition = Vector3.zero + new Vector3(0f, 0f, 1f);
            quad.layer = LayerMask.NameToLayer("LowResLayer");
            // The primitive's collider is removed so the display quad cannot take part in physics.
            GameObject.Destroy(quad.GetComponent<Collider>());
            quad.GetComponent<MeshRenderer>().sharedMaterial = material;
            // Sizes the quad to fill an orthographic view: height is twice orthographicSize and
            // width follows the screen aspect. For example, size 5 on 1920x1080 gives 10 by about
            // 17.78 units.
            var h = Camera.main.orthographicSize * 2;
            var w = h * Screen.width / Screen.height;
            quad.transform.localScale = new Vector3(w, h, 0);
        }

        public void EnableLowResRenderer() {
            // The texture doubles as the initialised flag, so the objects are built only on the
            // first enable.
            if (lowResRenderTexture == null) {
                InitLowResRenderer();
            }

            // Copies the current main-camera size each time so the display camera shows the whole
            // quad even if the main camera's size has changed since init.
            camera.orthographicSize = Camera.main.orthographicSize;
            Camera.main.targetTexture = lowResRenderTexture;
            // Excludes LowResLayer from the main camera so it does not draw the display quad into
            // its own texture.
            Camera.main.cullingMask = ~(1 << LayerMask.NameToLayer("LowResLayer"));
            gameObject.SetActive(true);
        }

        public void DisableLowResRenderer() {
            // A null gameObject means the renderer was never initialised, so there is nothing to
            // switch off.
            if (gameObject != null) {
                gameObject.SetActive(false);
                Camera.main.targetTexture = null;
            }
        }

        #region twinkle
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        public static void OnTwinkleManagerInit() {
            twinklePool = new GameObject("TwinklePool");
            twinklePool.transform.SetAsFirstSibling();

            LevelManager.GetInstance().LevelEditQuitEvent += HandleTwinkleOnGameQuit;
            LevelManager.GetInstance().LevelPlayQuitEvent += HandleTwinkleOnGameQuit;
            LevelManager.GetInstance().LevelPlayInitedEvent += HandleTwinkleOnGameStart;
            LevelManager.GetInstance().LevelReplayEvent += HandleTwinkleOnGameStart;
            // A true flag starts edit-mode play like a normal start; false stops it by disabling
            // each component and restoring scales and tint colours.
            LevelManager.GetInstance().LevelEditPlayEvent += (bool obj) => {
                if (obj) {
                    HandleTwinkleOnGameStart();
                }
                else {
                    twinkleComponents.ForEach(twinkleComponent => {
                        twinkleComponent.enabled = false;
                        twinkleComponent.Reset();
                    });
                    AudioProcessor.instance.ResetTapPlayIndex();
                }
            };
        }

        static void HandleTwinkleOnGameStart() {
            twinkleComponents.ForEach(twinkleComponent => {
                // Enabling a component runs its OnEnable, which rebuilds the material list before
                // its Update starts animating.
                twinkleComponent.enabled = true;
            });
            AudioProcessor.instance.ResetTapPlayIndex();
        }

        static void HandleTwinkleOnGameQuit() {
            // Destroys the components, not the pool GameObject, which stays for the next level.
            twinkleComponents.ForEach(obj => UnityEngine.Object.Destroy(obj));
            twinkleComponents.Clear();
            instance.UpdateTwinkleCount();
        }

        public void AddTwinkle(PhysicsTwinkleSettings physicsTwinkleSettings, GameObject gameObject) {
            // One TwinkleComponent serves every object registered with the same settings object,
            // matched with ==.
            var twinkleComponent = twinkleComponents.Find(obj => obj.physicsTwinkleSettings == physicsTwinkleSettings);

            if (twinkleComponent == null) {
                twinkleComponent = twinklePool.AddComponent<TwinkleComponent>();
                twinkleComponent.physicsTwinkleSettings = physicsTwinkleSettings;
                // Added disabled; the level start handlers enable it, so objects added while a
                // level loads do not animate before it begins.
                twinkleComponent.enabled = false;
                twinkleComponents.Add(twinkleComponent);
                UpdateTwinkleCount();
            }

            var twinkleObject = gameObject;
            var transforms = gameObject.GetComponentsInChildren<Transform>();

            // Prefers a descendant named "head" as the animated object; with several matches the
            // last one found wins.
            foreach (var t in transforms) {
                if (t.name == "head") {
                    twinkleObject = t.gameObject;
                }
            }

            var twinkleTransform = twinkleObject.transform;

            var twinkleData = new TwinkleData();
            twinkleData.transform = twinkleTransform;

            // With no head, the first MeshRenderer anywhere under the object is used; with a head,
            // only the head's own renderer is used, which may be null.
            var meshRenderer = gameObject.GetComponentInChildren<MeshRenderer>();

            if (twinkleObject != gameObject) {
                meshRenderer = twinkleObject.GetComponent<MeshRenderer>();
            }

            if (meshRenderer != null) {
                twinkleData.meshRenderer = meshRenderer;
                // The default tint is captured only when colour animation is on and the material
                // has _TintColor; otherwise defaultColor keeps its default value.
                if (physicsTwinkleSettings.enableColorAnimation &&
                    meshRenderer.sharedMaterial.HasProperty("_TintColor")) {
                    twinkleData.defaultColor = meshRenderer.sharedMaterial.GetColor("_TintColor");
                }
            }

            twinkleComponent.twinkleDatas.Add(twinkleData);
        }

        void UpdateTwinkleCount() {
            // Shows the live component count in the pool object's name, e.g. "TwinklePool (3)".
            twinklePool.name = "TwinklePool (" + twinkleComponents.Count + ")";
        }

        public class TwinkleData {
            public Transform transform;
            public MeshRenderer meshRenderer;
            public Color defaultColor;
        }

        public class TwinkleComponent : MonoBehaviour {
            public PhysicsTwinkleSettings physicsTwinkleSettings;
            /// <summary>
            /// One entry per registered object; OnEnable removes entries whose transform has been
            /// destroyed.
            /// </summary>
            public List<TwinkleData> twinkleDatas = new List<TwinkleData>();
            /// <summary>
            /// Distinct shared materials with _TintColor, rebuilt in OnEnable so Update writes each
            /// material's alpha once per frame even when many objects share it.
            /// </summary>
            public List<Material> sharedMaterials = new List<Material>();

            void Awake() {
                // Subscribed for the component's whole life, so beat pulses run whether or not the
                // component is enabled; OnDestroy removes the handler.
                AudioProcessor.instance.onTapBeats += HandleOnTapBeat;
            }

            void OnDestroy() {
                AudioProcessor.instance.onTapBeats -= HandleOnTapBeat;
            }

            void HandleOnTapBeat() {
                if (physicsTwinkleSettings.enableScaleAnimation) {
                    var startScale = new Vector3(physicsTwinkleSettings.scaleBase, physicsTwinkleSettings.scaleBase, physicsTwinkleSettings.scaleBase);
                    // Peak scale is animationMaxScale plus a random share of randomScaleBase. For
                    // example, max 1.5, random base 0.5 and Random.value 0.4 give 1.7.
                    var scale = physicsTwinkleSettings.animationMaxScale + physicsTwinkleSettings.randomScaleBase * UnityEngine.Random.value;
                    var endScale = new Vector3(scale, scale, scale);

                    for (int i = 0; i < twinkleDatas.Count; ++i) {
                        var target = twinkleDatas[i].transform;
                        // Kills the previous pulse on this transform so a new beat restarts the
                        // pulse instead of stacking tweens.
                        Go.killAllTweensWithTarget(target);

                        var tweenConfig = new GoTweenConfig();
                        tweenConfig.scale(endScale);
                        tweenConfig.setEaseType(physicsTwinkleSettings.goEaseType);
                        tweenConfig.setUpdateType(GoUpdateType.Update);
                        // Two ping-pong iterations grow the object to the peak and bring it back,
                        // each taking twinkleSpan.
                        tweenConfig.setIterations(2, GoLoopType.PingPong);
                        tweenConfig.onComplete(obj => {
                            // Snaps to the uniform scaleBase afterwards, so the object rests at
                            // scaleBase rather than at its scale before the pulse.
                            target.transform.localScale = startScale;
                        });
                        Go.to(target.transform, physicsTwinkleSettings.twinkleSpan, tweenConfig);
                    }
                }
            }

            void OnEnable() {
                sharedMaterials.Clear();

                // Walks backwards so RemoveAt does not shift entries that have not been checked
                // yet.
                for (int i = twinkleDatas.Count - 1; i > -1; --i) {
                    if (twinkleDatas[i].transform == null) {
                        twinkleDatas.RemoveAt(i);
                        continue;
                    }

                    if (twinkleDatas[i].meshRenderer != null && !sharedMaterials.Contains(twinkleDatas[i].meshRenderer.sharedMaterial)) {
                        if (twinkleDatas[i].meshRenderer.sharedMaterial.HasProperty("_TintColor"))
                            sharedMaterials.Add(twinkleDatas[i].meshRenderer.sharedMaterial);
                    }

                }
            }

            void Update() {
                // In tap-beat mode, HandleOnTapBeat drives the scale and this per-frame RMS
                // animation is skipped.
                if (AudioProcessor.instance.ShouldPlayTapBeat()) {
                    return;
                }

                var rms = AudioProcessor.instance.GetRMS(AudioDetectType.Master);
                Vector3 scaleValue = Vector3.zero;

                if (physicsTwinkleSettings.enableScaleAnimation) {
                    // Adds rms times scaleFactor to every axis on top of (scaleBase, scaleBase,
                    // 1), so z always starts from 1. For example, rms 0.2, factor 2 and base 0.5
                    // give (0.9, 0.9, 1.4).
                    scaleValue = Vector3.one * rms *
                        physicsTwinkleSettings.scaleFactor +
                        new Vector3(physicsTwinkleSettings.scaleBase, physicsTwinkleSettings.scaleBase, 1f);

                    for (int i = 0; i < twinkleDatas.Count; ++i) {
                        // Skips objects whose renderer is off screen; entries without a renderer
                        // are always scaled.
                        if (twinkleDatas[i].meshRenderer != null && !twinkleDatas[i].meshRenderer.isVisible) {
                            continue;
                        }

                        twinkleDatas[i].transform.localScale = scaleValue;
                    }
                }

                if (physicsTwinkleSettings.enableColorAnimation) {
                    // Alpha is the minimum plus rms times the maximum. For example, min 0.2, max
                    // 0.8 and rms 0.5 give 0.6.
                    var alpha = physicsTwinkleSettings.colorAnimMinValue + rms * physicsTwinkleSettings.colorAnimMaxValue;

                    for (int i = 0; i < sharedMaterials.Count; ++i) {
                        var curColor = sharedMaterials[i].GetColor("_TintColor");
                        curColor.a = alpha;
                        // Writes to the shared material, so every object using that material fades
                        // together, not only the registered ones.
                        sharedMaterials[i].SetColor("_TintColor", curColor);
                    }
                }
            }

            public void Reset() {
                twinkleDatas.ForEach(twinkleData => {
                    // Restores scale to one, not to scaleBase or to the scale the object had
                    // before it was registered.
                    twinkleData.transform.localScale = Vector3.one;

                    if (twinkleData.meshRenderer != null && twinkleData.meshRenderer.sharedMaterial.HasProperty("_TintColor")) {
                        twinkleData.meshRenderer.sharedMaterial.SetColor("_TintColor", twinkleData.defaultColor);
                    }
                });
            }

            void OnApplicationQuit() {
            }
        }

        /// <summary>
        /// Shared by every EffectManager use; filled by AddTwinkle and emptied by
        /// HandleTwinkleOnGameQuit.
        /// </summary>
        static List<TwinkleComponent> twinkleComponents = new List<TwinkleComponent>();
        static GameObject twinklePool;

        #endregion
    }
}
