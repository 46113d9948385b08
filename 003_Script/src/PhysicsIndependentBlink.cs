/*
 * Makes block colours blink by adding components to one shared "BlinkPool" GameObject and tracking
 * them in two static lists, one for ordinary blinks and one for continuous-block blinks. A blink
 * works in one of two modes. In the first it owns a Material and tweens its _Color. In the second
 * it is created with an id and writes a MaterialPropertyBlock, which LateUpdate pushes to every
 * registered renderer that is visible. Each tween runs start→end→start and then restarts itself
 * from its completion callback. The static Init must run first, because it creates the pool and
 * hooks the LevelManager events that switch updating on and clear the pool when play or editing
 * ends.
 */
using System.Collections.Generic;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic.UgcBlock;
using UnityEngine;
using System;
using System.Linq;

public class PhysicsIndependentBlink : MonoBehaviour
{
    /// <summary>
    /// Only ClearContinuousBlockBlinks reads this, to pick out the blinks that belong to one
    /// source.
    /// </summary>
    public int continuousBlockSourceId = 0;
    private GoTweenConfig config = null;
    private float blinkDuration = 0;
    private float blinkDelay = 0;
    private bool enableAudioBlink = false;
    private bool useSecondColor = false;
    private float blinkMinValue = 0;
    private float blinkMaxValue = 0;
    /// <summary>
    /// Writes straight to the owned material's _Color. This is the property that material-mode
    /// tweens animate by name.
    /// </summary>
    public Color color
    {
        get { return material.GetColor("_Color"); }
        set { material.SetColor("_Color", value); }
    }
    private  Material material;

    /// <summary>
    /// Runs once after the first scene load. A true argument to LevelEditPlayEvent starts updating,
    /// while a false one is ignored.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    public static void Init()
    {
        blinkPool = new GameObject("BlinkPool");
        blinkPool.transform.SetAsFirstSibling();
        LevelManager.GetInstance().LevelEditQuitEvent += HandleOnQuitGaming;
        LevelManager.GetInstance().LevelPlayQuitEvent += HandleOnQuitGaming;
        LevelManager.GetInstance().LevelPlayInitedEvent += HandleOnGameBegin;
        LevelManager.GetInstance().LevelEditPlayEvent += delegate(bool obj) { if (obj) { HandleOnGameBegin(); } };
    }

    private static void HandleOnGameBegin()
    {
        update = true;
    }

    /// <summary>
    /// Stops LateUpdate work first, then removes ordinary blinks with a stagger and destroys
    /// continuous-block blinks at once.
    /// </summary>
    private static void HandleOnQuitGaming()
    { 
        update = false;
        Clear();
        Script.Manager.Object.ObjectLogic.SuperContinuousBlock.ClearCache();
        ClearAllContinuousBlockBlinks();
    }

    /// <summary>
    /// Adds a material-mode blink. isContinuousBlockBlink picks its list, and so whether Clear or
    /// ClearContinuousBlockBlinks removes it.
    /// </summary>
    public static PhysicsIndependentBlink Create(BlinkCacheData blinkCacheData, bool isContinuousBlockBlink = false)
    {
        var blink = blinkPool.AddComponent<PhysicsIndependentBlink>();
        blink.Init(blinkCacheData);
        if(isContinuousBlockBlink)
            continuousBlockBlinks.Add(blink);
        else
            blinks.Add(blink);
        UpdatePoolCount();
        return blink;
    }

    /// <summary>
    /// An empty list returns early, which also skips the CustomBlock cache clear. Continuous-block
    /// blinks are left alone.
    /// </summary>
    public static void Clear()
    {
        if (blinks.Count == 0)
        {
            return;
        }

        // Destruction is spread out one fixed step per blink. With fixedDeltaTime 0.02 and three
        // blinks, they are destroyed after 0.02, 0.04 and 0.06 seconds.
        float time = 0;
        blinks.ForEach(obj =>
        {
            time += Time.fixedDeltaTime;
            obj.InvokeDestory(time);
        });

        blinks.Clear();
        Script.Manager.Object.ObjectLogic.CustomBlock.ClearDataCache();
        UpdatePoolCount();
    }

    private static void UpdatePoolCount()
    {
        if (blinkPool != null)
        {
            // The name shows the total of both lists, for example "BlinkPool (5)".
            blinkPool.name = "BlinkPool (" + (blinks.Count + continuousBlockBlinks.Count) + ")";
        }
    }

    /// <summary>
    /// Shared by every instance. While it is false, LateUpdate does nothing.
    /// </summary>
    private static bool update = false;

    private void Init(BlinkCacheData blinkCacheData)
    {
        useSecondColor = blinkCacheData.useSecondColor;
        blinkDuration = blinkCacheData.blinkDuration;
        blinkDelay = blinkCacheData.blinkDelay;
        enableAudioBlink = blinkCacheData.enableAudioBlink;
        blinkMinValue = blinkCacheData.blinkMinValue;
        blinkMaxValue = blinkCacheData.blinkMaxValue;

        material = blinkCacheData.material;
        defaultColor = blinkCacheData.color;

        // In single-colour mode the hue, saturation and alpha of the base colour are kept and only
        // the HSV value is replaced. For example, red (1,0,0) with a min of 0.2 and a max of 1
        // gives a start of (0.2,0,0) and an end of (1,0,0).
        if (!useSecondColor)
        {
            float h, s, v; 
            Color.RGBToHSV(blinkCacheData.color, out h, out s, out v);
            startColor = Color.HSVToRGB(h, s, blinkCacheData.blinkMinValue);
            startColor.a = blinkCacheData.color.a;
        }
        else
        {
            startColor = blinkCacheData.color;
        }
        // Sets the start colour now, so the block shows it before the delayed tween begins.
        color = startColor;

        if (useSecondColor)
        {
            endColor = blinkCacheData.secondColor;
        }
        else
        {
            float h, s, v; 
            Color.RGBToHSV(blinkCacheData.color, out h, out s, out v);
            endColor = Color.HSVToRGB(h, s, blinkCacheData.blinkMaxValue);
            endColor.a = blinkCacheData.color.a;
        }

        // Two ping-pong iterations, each blinkDuration/2 long, make one round trip last
        // blinkDuration. With a duration of 2, an offset of 0.5 and a delay of 1, the first round
        // trip ends at 2.5 seconds and the next one starts after a further 1 second.
        config = new GoTweenConfig().colorProp("color", endColor, false)
            .setDelay(blinkCacheData.blinkStartOffset)
            .setUpdateType(GoUpdateType.Update)
            .setIterations(2, GoLoopType.PingPong)
            .onComplete(RepeatBlink);
        
        StartBlink();
    }

    public void StartBlink()
    {
        // A duration of zero or less starts no tween, so the colour stays at the start colour
        // unless audio drives it.
        if (blinkDuration > 0)
        {
            Go.to(this, blinkDuration * 0.5f, config);
        }
    }

    /// <summary>
    /// Completion callback. It sets the shared config's delay to blinkDelay, so any later
    /// StartBlink on this blink also waits blinkDelay instead of blinkStartOffset.
    /// </summary>
    private void RepeatBlink(AbstractGoTween abstractGoTween)
    {
        if (blinkDuration > 0)
        {
            config.setDelay(blinkDelay);
            Go.to(this, blinkDuration * 0.5f, config);
        }
    }

    public void InvokeDestory(float time)
    {
        // Disabling first stops LateUpdate, and AddOrCreate no longer matches this blink while it
        // waits to be destroyed.
        enabled = false;
        Go.killAllTweensWithTarget(this);
        Invoke("DestorySelf", time);
        StopAllCoroutines();
    }

    private void DestorySelf()
    {
        // The material came from BlinkCacheData and is destroyed together with the blink.
        Destroy(material);
        material = null;
        Destroy(this);
    }

    void OnDestroy()
    {
        config = null;
    }
    
    private static List<PhysicsIndependentBlink> blinks = new List<PhysicsIndependentBlink>();
    private static List<PhysicsIndependentBlink> continuousBlockBlinks = new List<PhysicsIndependentBlink>();
    private static GameObject blinkPool;

    public static void ClearContinuousBlockBlinks(int sourceId)
    {
        // Matching blinks are destroyed at once, without a stagger. They are taken out of the list
        // afterwards with RemoveAll, not inside the ForEach.
        continuousBlockBlinks.ForEach(obj =>
        {
            if (obj.continuousBlockSourceId == sourceId)
            {
                Go.killAllTweensWithTarget(obj);
                obj.enabled = false;
                Destroy(obj);
            }
        });
        continuousBlockBlinks.RemoveAll(obj=> obj.continuousBlockSourceId == sourceId);
        UpdatePoolCount();
    }

    public static void ClearAllContinuousBlockBlinks()
    {
        continuousBlockBlinks.ForEach(obj =>
        {
            Go.killAllTweensWithTarget(obj);
            obj.enabled = false;
            Destroy(obj);
        });
        continuousBlockBlinks.Clear();
        UpdatePoolCount();
    }


    [HideInInspector]
    public string id = null;
    /// <summary>
    /// Set only by the id-based Create. When it is non-null, LateUpdate writes blockColorProperty
    /// instead of the material colour.
    /// </summary>
    private MaterialPropertyBlock materialPropertyBlock = null;
    private Color defaultColor;
    private Color startColor;
    private Color endColor;

    /// <summary>
    /// The tween target in property-block mode. It changes only the block, and LateUpdate copies
    /// that block onto the renderers.
    /// </summary>
    public Color blockColorProperty
    {
        get => materialPropertyBlock.GetColor("_Color");
        set => materialPropertyBlock.SetColor("_Color", value);
    }

    private List<MeshRenderer> meshRenderers = new List<MeshRenderer>();

    void LateUpdate()
    {
        if (!update)
        {
            return;
        }

        // Music mode sets the colour from the master RMS every frame. With two colours, Color.Lerp
        // clamps the RMS to 0..1. With one colour, v = min + RMS*max, so a min of 0.2, a max of
        // 0.8 and an RMS of 0.5 give v = 0.6.
        if (enableAudioBlink)
        {
            var value = AudioProcessor.instance.GetRMS(AudioDetectType.Master);
            Color lerpColor ;
            if (useSecondColor)
            {
                lerpColor = Color.Lerp(startColor, endColor, value);
            }
            else
            {
                float h, s, v; 
                Color.RGBToHSV(defaultColor, out h, out s, out v);
                v = blinkMinValue + value * blinkMaxValue;
                lerpColor = Color.HSVToRGB(h, s, v);
                lerpColor.a = defaultColor.a;
            }
            
            if (materialPropertyBlock != null)
            {
                blockColorProperty = lerpColor;
            }
            else
            {
                color = lerpColor;
            }
        }

        // Renderers that are not visible are skipped and keep their last colour until they are
        // visible again.
        for(int i = 0; i < meshRenderers.Count; i++)
        {
            if (meshRenderers[i].isVisible)
            {
                meshRenderers[i].SetPropertyBlock(materialPropertyBlock);
            }
        }
    }

    public void AddMeshRenderer(MeshRenderer meshRenderer)
    {
        meshRenderers.Add(meshRenderer);
    }

    public static void AddOrCreate(string id, ColorComponentData colorComponentData,
        BlinkComponentData blinkComponentData, MeshRenderer meshRenderer)
    {
        // Renderers with the same id share one enabled blink, so they blink in step. Blinks that
        // are disabled because they are waiting to be destroyed are skipped.
        var blink =
            Array.Find(blinkPool.GetComponents<PhysicsIndependentBlink>(), obj => obj.id == id && obj.enabled);
        if (blink == null)
            Create(id, colorComponentData, blinkComponentData, meshRenderer);
        else
        {
            blink.AddMeshRenderer(meshRenderer);
        }
    }

    /// <summary>
    /// Creates a property-block-mode blink. MultiColor turns on the second colour, and
    /// BlinkMode.Music turns on the audio-driven colour.
    /// </summary>
    public static void Create(string id, ColorComponentData colorComponentData,
        BlinkComponentData blinkComponentData, MeshRenderer meshRenderers)
    {
        var blink = blinkPool.AddComponent<PhysicsIndependentBlink>();
        blink.id = id;
        blink.materialPropertyBlock = new MaterialPropertyBlock();
        blink.meshRenderers.Add(meshRenderers);

        blink.blinkDelay = blinkComponentData.blinkDelay;
        blink.useSecondColor = colorComponentData.colorMode == ColorMode.MultiColor;
        blink.blinkDuration = blinkComponentData.blinkDuration;
        blink.blinkDelay = blinkComponentData.blinkDelay;
        blink.enableAudioBlink = blinkComponentData.blinkMode == BlinkMode.Music;
        blink.blinkMinValue = colorComponentData.brightnessA;
        blink.blinkMaxValue = colorComponentData.brightnessB;

        blink.defaultColor = colorComponentData.colorA;

        // SingleColor uses the same HSV value swap as Init, with brightnessA as the start and
        // brightnessB as the end. Any other colorMode leaves startColor and endColor at their zero
        // default.
        if (colorComponentData.colorMode == ColorMode.SingleColor)
        {
            float h, s, v; 
            Color.RGBToHSV(colorComponentData.colorA, out h, out s, out v);
            blink.startColor = Color.HSVToRGB(h, s, colorComponentData.brightnessA);
            blink.startColor.a = colorComponentData.colorA.a;
            Color.RGBToHSV(colorComponentData.colorA, out h, out s, out v);
            blink.endColor = Color.HSVToRGB(h, s, colorComponentData.brightnessB);
            blink.endColor.a = colorComponentData.colorA.a;
            blink.blockColorProperty = blink.startColor;
        }
        else if (colorComponentData.colorMode == ColorMode.MultiColor)
        {
            blink.startColor = colorComponentData.colorA;
            blink.blockColorProperty = colorComponentData.colorA;
            blink.endColor = colorComponentData.colorB;
        }

        // Has the same tween shape as Init, but animates blockColorProperty.
        blink.config = new GoTweenConfig().colorProp("blockColorProperty", blink.endColor, false)
            .setDelay(blinkComponentData.blinkStartOffset)
            .setUpdateType(GoUpdateType.Update)
            .setIterations(2, GoLoopType.PingPong)
            .onComplete(blink.RepeatBlink);

        // It goes in the ordinary list, so Clear removes it with the staggered destruction.
        blinks.Add(blink);
        UpdatePoolCount();

        blink.StartBlink();
    }
}
