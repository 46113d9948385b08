// Stand-in for the Unity engine (UnityEngine.UI and the UI parts of UnityEngine): RectTransform layout maths, the
// canvas and its scaler and raycaster, and the UI controls with their values and events. Nothing is drawn; a control
// reacts to the pointer events of the EventSystem as Unity's does (a Button clicks, a Toggle flips, an InputField is
// typed into), and hit tests use the real rectangles.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f), m_SizeDelta = new Vector2(100f, 100f);
        internal RectTransform() { }
        internal void CopyRect(RectTransform o) { m_AnchorMin = o.m_AnchorMin; m_AnchorMax = o.m_AnchorMax; m_Pivot = o.m_Pivot; m_SizeDelta = o.m_SizeDelta; }

        Rect ParentRect { get { return parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }
        Vector2 AnchorReference { get { Rect pr = ParentRect; return pr.position + Vector2.Scale((m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot)), pr.size); } }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { Vector2 ap = anchoredPosition; m_AnchorMin = value; anchoredPosition = ap; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { Vector2 ap = anchoredPosition; m_AnchorMax = value; anchoredPosition = ap; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set { Vector2 p = AnchorReference + value; localPosition = new Vector3(p.x, p.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }
        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta + Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 s = sizeDelta; Rect pr = ParentRect;
            int i = (int)axis;
            s[i] = size - pr.size[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = s;
        }
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            Vector2 min = m_AnchorMin, max = m_AnchorMax; min[axis] = max[axis] = end ? 1 : 0;
            m_AnchorMin = min; m_AnchorMax = max;
            Vector2 s = sizeDelta; s[axis] = size; sizeDelta = s;
            Vector2 ap = anchoredPosition; ap[axis] = end ? -inset - size * (1 - pivot[axis]) : inset + size * pivot[axis]; anchoredPosition = ap;
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin); fourCornersArray[1] = new Vector3(r.xMin, r.yMax);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax); fourCornersArray[3] = new Vector3(r.xMax, r.yMin);
        }
        public void ForceUpdateRectTransforms() { }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen space is the world space of an overlay canvas, so with no camera the point maps through the transform alone.</summary>
        static Vector3 ScreenToWorld(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (cam == null) return screenPoint;
            Ray ray = cam.ScreenPointToRay(screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            return plane.Raycast(ray, out float d) ? ray.GetPoint(d) : (Vector3)screenPoint;
        }
        /// <summary>
        /// Returns false only for a null rect; Unity also returns false when the camera's ray never
        /// meets the rectangle's plane, whereas this stub then maps the raw screen point.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            if (rect == null) { localPoint = Vector2.zero; return false; }
            localPoint = rect.InverseTransformPoint(ScreenToWorld(rect, screenPoint, cam));
            return true;
        }
        /// <summary>
        /// Always true, even where the camera's ray misses the rectangle's plane; Unity returns
        /// false in that case.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = ScreenToWorld(rect, screenPoint, cam);
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 p) && rect.rect.Contains(p);
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint); }
        /// <summary>
        /// Hands the point back unchanged; Unity's snaps it to the pixel grid when the canvas is
        /// pixel perfect.
        /// </summary>
        public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas) { return point; }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool pixelPerfect { get; set; }
        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas { get { Canvas c = this; for (Transform t = transform.parent; t != null; t = t.parent) { Canvas p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        internal override void OnAdded()
        {
            if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>();
            base.OnAdded();
            UpdateRootRect();
        }
        /// <summary>An overlay root canvas covers the screen: its size is the screen's over the scale factor, its centre the screen's centre.</summary>
        internal void UpdateRootRect()
        {
            if (!isRootCanvas || renderMode == RenderMode.WorldSpace) return;
            var rt = (RectTransform)transform;
            float s = scaleFactor <= 0f ? 1f : scaleFactor;
            rt.anchorMin = rt.anchorMax = Vector2.zero; rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            rt.localScale = new Vector3(s, s, s);
            rt.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
        public static void ForceUpdateCanvases() { foreach (Canvas c in FindObjectsOfType<Canvas>()) c.UpdateRootRect(); }
        /// <summary>
        /// Never raised in this stub, unlike Unity, which raises it before canvases are rendered.
        /// </summary>
        public static event Action willRenderCanvases;
    }
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
    public sealed class CanvasRenderer : Component
    {
        public bool cull { get; set; }
        /// <summary>
        /// SetAlpha is ignored and GetAlpha always gives 1 in this stub, whereas Unity's renderer
        /// keeps the alpha set on it.
        /// </summary>
        public void SetAlpha(float alpha) { }
        public float GetAlpha() { return 1f; }
        public void SetColor(Color c) { }
        public void Clear() { }
    }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }
    public struct CharacterInfo
    {
        public int index { get; set; }
        public int advance { get; set; }
        public int glyphWidth { get; set; }
        public int glyphHeight { get; set; }
        public int size { get; set; }
        public FontStyle style { get; set; }
    }
    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get { return 14; } }
        public Material material { get; set; }
        /// <summary>
        /// dynamic and HasCharacter are fixed at true here for every font; Unity's answers come
        /// from the font's import settings and its character set.
        /// </summary>
        public bool dynamic { get { return true; } }
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font(fontname); }
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
        /// <summary>Every character has a glyph: half the size wide for ASCII, the full size otherwise.</summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 14, FontStyle style = FontStyle.Normal)
        {
            int w = ch < 128 ? size / 2 : size;
            info = new CharacterInfo { index = ch, advance = w, glyphWidth = w, glyphHeight = size, size = size, style = style };
            return true;
        }
        public bool HasCharacter(char c) { return true; }
    }
    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public FontStyle fontStyle { get; set; }
        public float tabSize { get; set; } = 4f;
    }
    public sealed class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public ScaleMode uiScaleMode { get; set; }
        public ScreenMatchMode screenMatchMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        void Update() { Handle(); }
        internal void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas) return;
            float s = scaleFactor;
            // Only ScaleWithScreenSize is worked out, and always by the MatchWidthOrHeight blend.
            // Unity's Expand and Shrink modes use the smaller or larger of the width and height
            // ratios, and ConstantPhysicalSize uses the screen's dpi. This stub handles none of
            // these, so they fall back to scaleFactor.
            if (uiScaleMode == ScaleMode.ScaleWithScreenSize && referenceResolution.x > 0 && referenceResolution.y > 0)
            {
                float lw = Mathf.Log(Screen.width / referenceResolution.x, 2), lh = Mathf.Log(Screen.height / referenceResolution.y, 2);
                s = Mathf.Pow(2, Mathf.Lerp(lw, lh, matchWidthOrHeight));
            }
            canvas.scaleFactor = s;
            canvas.UpdateRootRect();
        }
    }

    /// <summary>Finds the Graphics under a screen point: raycast targets, active, inside their rectangles, not under a blocking CanvasGroup.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }
        public bool ignoreReversedGraphics { get; set; } = true;
        public BlockingObjects blockingObjects { get; set; }
        /// <summary>
        /// blockingObjects and ignoreReversedGraphics are never read, and the hit test always
        /// passes a null camera, so every canvas is treated as screen-space overlay. Unity's
        /// raycaster uses the canvas's worldCamera for camera and world-space canvases.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            GetComponent<CanvasScaler>()?.Handle();
            int order = 0;
            var found = new List<RaycastResult>();
            // parents before children; an inactive object's children are inactive too, so they are passed by
            var pending = new Stack<Transform>();
            pending.Push(transform);
            while (pending.Count > 0)
            {
                Transform t = pending.Pop();
                order++;
                if (!t.gameObject.activeSelf) continue;
                for (int i = t.childCount - 1; i >= 0; i--) pending.Push(t.GetChild(i));
                Graphic g = t.GetComponent<Graphic>();
                if (g == null || !g.enabled || !g.raycastTarget || !(t is RectTransform rt)) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, null)) continue;
                if (BlockedByGroup(t)) continue;
                found.Add(new RaycastResult { gameObject = t.gameObject, module = this, depth = order, sortingOrder = canvas.sortingOrder, screenPosition = eventData.position, worldPosition = eventData.position });
            }
            resultAppendList.AddRange(found);
        }
        static bool BlockedByGroup(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.isActiveAndEnabled && !g.blocksRaycasts) return true;
                if (g != null && g.ignoreParentGroups) return false;
            }
            return false;
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public virtual Texture mainTexture { get { return null; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        UnityAction m_OnDirtyLayoutCallback;
        public virtual void SetAllDirty() { SetLayoutDirty(); }
        public virtual void SetVerticesDirty() { }
        /// <summary>As in Unity, an active graphic whose layout changes calls the registered callbacks at once.</summary>
        public virtual void SetLayoutDirty()
        {
            if (!IsActive()) return;
            m_OnDirtyLayoutCallback?.Invoke();
        }
        public void RegisterDirtyLayoutCallback(UnityAction action) { m_OnDirtyLayoutCallback += action; }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }
        /// <summary>
        /// Sets color at once and changes Graphic.color itself; Unity's tweens the CanvasRenderer's
        /// color over the duration and leaves color as it was.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = color; c.a = alpha; color = c; }
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { color = targetColor; }
        public virtual float preferredWidth { get { return rectTransform != null ? rectTransform.rect.width : 0f; } }
        public virtual float preferredHeight { get { return rectTransform != null ? rectTransform.rect.height : 0f; } }
        internal override void OnAdded()
        {
            if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>();
            base.OnAdded();
        }
    }
    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        Font m_Font;
        int m_FontSize = 14;
        FontStyle m_FontStyle;
        float m_LineSpacing = 1f;
        /// <summary>The text and the properties that change its size mark the layout dirty when they change, as Unity's do.</summary>
        public virtual string text { get { return m_Text; } set { value = value ?? ""; if (m_Text == value) return; m_Text = value; SetLayoutDirty(); } }
        public Font font { get { return m_Font; } set { if (m_Font == value) return; m_Font = value; SetLayoutDirty(); } }
        public int fontSize { get { return m_FontSize; } set { if (m_FontSize == value) return; m_FontSize = value; SetLayoutDirty(); } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { if (m_FontStyle == value) return; m_FontStyle = value; SetLayoutDirty(); } }
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; }
        public int resizeTextMaxSize { get; set; }
        public float lineSpacing { get { return m_LineSpacing; } set { if (m_LineSpacing == value) return; m_LineSpacing = value; SetLayoutDirty(); } }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        /// <summary>The text's width laid out on one line, each character as wide as the font gives it.</summary>
        public override float preferredWidth
        {
            get
            {
                Font f = font ?? new Font();
                return m_Text.Split('\n').Max(line => line.Sum(ch => { f.GetCharacterInfo(ch, out CharacterInfo ci, fontSize); return ci.advance; }));
            }
        }
        /// <summary>Lines times line height, the lines wrapped at the rectangle's width.</summary>
        public override float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int lines = 0;
                Font f = font ?? new Font();
                foreach (string line in m_Text.Split('\n'))
                {
                    float w = line.Sum(ch => { f.GetCharacterInfo(ch, out CharacterInfo ci, fontSize); return (float)ci.advance; });
                    lines += width > 0f && horizontalOverflow == HorizontalWrapMode.Wrap ? Math.Max(1, Mathf.CeilToInt(w / width)) : 1;
                }
                return lines * fontSize * lineSpacing;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        public Sprite sprite { get; set; }
        /// <summary>
        /// Setting overrideSprite here replaces sprite itself; Unity keeps the override apart, so
        /// clearing it brings the sprite back.
        /// </summary>
        public Sprite overrideSprite { get { return sprite; } set { sprite = value; } }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public float fillAmount { get; set; } = 1f;
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public bool preserveAspect { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }
        public override Texture mainTexture { get { return sprite != null ? sprite.texture : null; } }
        public override void SetNativeSize() { if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size; }
    }
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture { get { return texture; } }
        public override void SetNativeSize() { if (texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
    }
    /// <summary>
    /// No clipping and no raycast filtering in this stub; in Unity, a Mask or RectMask2D keeps
    /// graphics outside it from being hit.
    /// </summary>
    public class Mask : UIBehaviour { public bool showMaskGraphic { get; set; } = true; }
    public class RectMask2D : UIBehaviour { }
    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
        public bool useGraphicAlpha { get; set; } = true;
    }
    public class Outline : Shadow { }
    public class PositionAsUV1 : UIBehaviour { }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }
        public static ColorBlock defaultColorBlock { get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, selectedColor = Color.white, disabledColor = Color.gray, colorMultiplier = 1f, fadeDuration = 0.1f }; } }
    }
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite selectedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }
    [Serializable]
    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode { get; set; }
        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }
        protected enum SelectionState { Normal = 0, Highlighted = 1, Pressed = 2, Selected = 3, Disabled = 4 }
        bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; OnSetProperty(); } }
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public Graphic targetGraphic { get; set; }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
        public Animator animator { get { return GetComponent<Animator>(); } }
        protected SelectionState currentSelectionState { get; private set; }
        protected bool isPointerInside { get; private set; }
        protected bool isPointerDown { get; private set; }
        public static List<Selectable> allSelectablesArray { get { return FindObjectsOfType<Selectable>().ToList(); } }
        protected virtual void OnSetProperty() { }
        protected virtual void DoStateTransition(SelectionState state, bool instant) { }
        /// <summary>Interactable here and in every CanvasGroup above it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
                if (g != null && g.ignoreParentGroups) break;
            }
            return true;
        }
        void SetState(SelectionState s) { currentSelectionState = s; DoStateTransition(s, false); }
        /// <summary>
        /// Any pointer button presses here, and the object is not selected; Unity's reacts to the
        /// left button only and, with navigation on, makes this the EventSystem's selected object.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { if (IsInteractable()) { isPointerDown = true; SetState(SelectionState.Pressed); } }
        /// <summary>
        /// Always drops back to Normal; Unity's picks the new state from whether the pointer is
        /// still inside and whether the object is selected.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData) { isPointerDown = false; SetState(SelectionState.Normal); }
        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        public virtual void Select() { EventSystem.current?.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Press(); }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None = 0, Fade = 1 }
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool m_IsOn;
        ToggleGroup m_Group;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public Graphic graphic { get; set; }
        public ToggleTransition toggleTransition { get; set; }
        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group?.UnregisterToggle(this); m_Group = value; if (m_Group != null) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this); } }
        }
        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }
        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn && !value && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) return;
            }
            m_IsOn = value;
            if (m_Group != null && m_IsOn) m_Group.NotifyToggleOn(this, sendCallback);
            if (graphic != null) graphic.enabled = m_IsOn;
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }
        void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) InternalToggle(); }
        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
        internal override void OnDestroyed() { m_Group?.UnregisterToggle(this); base.OnDestroyed(); }
        // As Unity's: an enabled toggle (a clone too) is a member of its group, a disabled one is not.
        protected override void OnEnable() { base.OnEnable(); m_Group?.RegisterToggle(this); if (m_IsOn) m_Group?.NotifyToggleOn(this); }
        protected override void OnDisable() { m_Group?.UnregisterToggle(this); base.OnDisable(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> m_Toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        internal void RegisterToggle(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
        public void UnregisterToggle(Toggle t) { m_Toggles.Remove(t); }
        internal bool AnyOtherOn(Toggle t) { return m_Toggles.Any(x => x != t && x.isOn); }
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle t in m_Toggles.ToList())
                if (t != toggle) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }
        public bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }
        public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.Where(t => t.isOn); }
        public void SetAllTogglesOff(bool sendCallback = true) { bool old = allowSwitchOff; allowSwitchOff = true; foreach (Toggle t in m_Toggles.ToList()) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); } allowSwitchOff = old; }
    }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float m_Value, m_Min, m_Max = 1f;
        bool m_Whole;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public float minValue { get { return m_Min; } set { m_Min = value; Set(m_Value, true); } }
        public float maxValue { get { return m_Max; } set { m_Max = value; Set(m_Value, true); } }
        public bool wholeNumbers { get { return m_Whole; } set { m_Whole = value; Set(m_Value, true); } }
        public float value { get { return m_Whole ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }
        public float normalizedValue { get { return Mathf.Approximately(m_Min, m_Max) ? 0f : Mathf.InverseLerp(m_Min, m_Max, value); } set { this.value = Mathf.Lerp(m_Min, m_Max, value); } }
        public void SetValueWithoutNotify(float input) { Set(input, false); }
        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, m_Min, m_Max);
            if (m_Whole) v = Mathf.Round(v);
            if (m_Value == v) return;
            // fillRect and handleRect never move as the value changes; Unity's slider re-anchors
            // them to the normalized value.
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsInteractable() || !(transform is RectTransform rt)) return;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, null, out Vector2 local))
            {
                Rect r = rt.rect;
                bool vertical = direction == Direction.BottomToTop || direction == Direction.TopToBottom;
                float t = vertical ? Mathf.InverseLerp(r.yMin, r.yMax, local.y) : Mathf.InverseLerp(r.xMin, r.xMax, local.x);
                if (direction == Direction.RightToLeft || direction == Direction.TopToBottom) t = 1f - t;
                normalizedValue = t;
            }
        }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
        public override void OnPointerDown(PointerEventData eventData) { base.OnPointerDown(eventData); OnDrag(eventData); }
    }

    public class Scrollbar : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        float m_Value;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float size { get; set; } = 0.2f;
        public int numberOfSteps { get; set; }
        public Direction direction { get; set; }
        public RectTransform handleRect { get; set; }
        /// <summary>
        /// numberOfSteps is not applied; Unity's rounds the value to the nearest step when there
        /// are more than one.
        /// </summary>
        public float value { get { return m_Value; } set { float v = Mathf.Clamp01(value); if (m_Value == v) return; m_Value = v; onValueChanged.Invoke(v); } }
        public void SetValueWithoutNotify(float input) { m_Value = Mathf.Clamp01(input); }
        /// <summary>
        /// Dragging does nothing in this stub, whereas Unity's moves the value with the pointer.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        public enum ScrollbarVisibility { Permanent = 0, AutoHide = 1, AutoHideAndExpandViewport = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float elasticity { get; set; } = 0.1f;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        RectTransform ViewRect { get { return viewport ?? transform as RectTransform; } }
        Vector2 Range
        {
            get
            {
                if (content == null || ViewRect == null) return Vector2.zero;
                return new Vector2(Mathf.Max(0f, content.rect.width - ViewRect.rect.width), Mathf.Max(0f, content.rect.height - ViewRect.rect.height));
            }
        }
        /// <summary>0 at the left/bottom end of the content, 1 at the right/top end (vertically beyond them while pulled past an end).</summary>
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }
        public float horizontalNormalizedPosition
        {
            get { Vector2 r = Range; return r.x <= 0f || content == null ? 0f : Mathf.Clamp01(-content.anchoredPosition.x / r.x); }
            set { if (content == null) return; Vector2 p = content.anchoredPosition; p.x = -value * Range.x; content.anchoredPosition = p; onValueChanged.Invoke(normalizedPosition); }
        }
        public float verticalNormalizedPosition
        {
            get { Vector2 r = Range; return r.y <= 0f || content == null ? 0f : 1f - content.anchoredPosition.y / r.y; }
            set { if (content == null) return; Vector2 p = content.anchoredPosition; p.y = (1f - value) * Range.y; content.anchoredPosition = p; onValueChanged.Invoke(normalizedPosition); }
        }
        public void StopMovement() { velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        /// <summary>
        /// The screen delta moves the content one to one, with no clamping, no elastic pull back
        /// and no velocity kept for inertia. Unity's converts the pointer into the viewport's local
        /// space, then applies movementType and inertia and updates the linked scrollbars.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            Vector2 d = eventData.delta;
            if (!horizontal) d.x = 0; if (!vertical) d.y = 0;
            content.anchoredPosition += d;
            onValueChanged.Invoke(normalizedPosition);
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data)
        {
            // movementType is not applied after a scroll either, so Clamped content can be moved
            // past its ends.
            if (content == null) return;
            Vector2 d = data.scrollDelta; d.y *= -1;
            if (vertical && !horizontal) { d.y = Mathf.Abs(d.y) > Mathf.Abs(d.x) ? d.y : d.x; d.x = 0; }
            content.anchoredPosition += d * scrollSensitivity;
            onValueChanged.Invoke(normalizedPosition);
        }
    }

    public class InputField : Selectable, IPointerClickHandler, IUpdateSelectedHandler, ISubmitHandler
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
        public enum InputType { Standard = 0, AutoCorrect = 1, Password = 2 }
        public enum CharacterValidation { None = 0, Integer = 1, Decimal = 2, Alphanumeric = 3, Name = 4, EmailAddress = 5 }
        public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        string m_Text = "";
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public OnValidateInput onValidateInput { get; set; }
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public LineType lineType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public bool readOnly { get; set; }
        public bool isFocused { get; private set; }
        public bool multiLine { get { return lineType != LineType.SingleLine; } }
        public int caretPosition { get; set; }
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }
        public Color caretColor { get; set; } = Color.black;
        public bool customCaretColor { get; set; }
        public bool shouldHideMobileInput { get; set; }
        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }
        public void SetTextWithoutNotify(string input) { SetText(input, false); }
        void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (m_Text == value) return;
            m_Text = value;
            caretPosition = selectionAnchorPosition = selectionFocusPosition = m_Text.Length;
            if (textComponent != null) textComponent.text = contentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }
        public void ActivateInputField() { if (IsInteractable()) isFocused = true; }
        public void DeactivateInputField() { if (!isFocused) return; isFocused = false; onEndEdit.Invoke(m_Text); }
        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnUpdateSelected(BaseEventData eventData) { }
        public virtual void OnSubmit(BaseEventData eventData) { DeactivateInputField(); }
        /// <summary>Types characters one by one as the keyboard would: each passes the field's validation, then the edit ends.</summary>
        public void TypeAndSubmit(string typed)
        {
            if (!IsInteractable() || readOnly) return;
            isFocused = true;
            string result = "";
            foreach (char c in typed ?? "")
            {
                char ch = onValidateInput != null ? onValidateInput(result, result.Length, c) : Validate(result, c);
                if (ch == '\0') continue;
                if (characterLimit > 0 && result.Length >= characterLimit) break;
                result += ch;
                SetText(result, true);
            }
            if (result.Length == 0) SetText("", true);
            DeactivateInputField();
        }
        char Validate(string current, char c)
        {
            // characterValidation is never read, and Name and EmailAddress accept every character
            // here; Unity validates those content types as well.
            switch (contentType)
            {
                case ContentType.IntegerNumber: case ContentType.Pin: return char.IsDigit(c) || (c == '-' && current.Length == 0) ? c : '\0';
                case ContentType.DecimalNumber: return char.IsDigit(c) || (c == '.' && !current.Contains(".")) || (c == '-' && current.Length == 0) ? c : '\0';
                case ContentType.Alphanumeric: return char.IsLetterOrDigit(c) ? c : '\0';
                default: return c;
            }
        }
    }
    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            [SerializeField] string m_Text;
            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get; set; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        int m_Value;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public Text captionText { get; set; }
        public Image captionImage { get; set; }
        public RectTransform template { get; set; }
        public Text itemText { get; set; }
        public int value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }
        public void SetValueWithoutNotify(int input) { Set(input, false); }
        void Set(int v, bool sendCallback)
        {
            v = options.Count == 0 ? 0 : Mathf.Clamp(v, 0, options.Count - 1);
            if (m_Value == v && sendCallback) { RefreshShownValue(); return; }
            m_Value = v;
            RefreshShownValue();
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }
        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = options.Count > m_Value ? options[m_Value].text ?? "" : "";
            if (captionImage != null) captionImage.sprite = options.Count > m_Value ? options[m_Value].image : null;
        }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<string> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<Sprite> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        GameObject m_List;
        /// <summary>As in Unity, opens the "Dropdown List" on top of the root canvas, its items just under the dropdown: an item "Item i: text" an option; a click on one selects it and closes the list.</summary>
        public void Show()
        {
            Canvas canvas = GetComponentInParent<Canvas>();
            if (m_List != null || canvas == null || !IsActive() || !IsInteractable()) return;
            // template and itemText are not used: items are bare Image and Button objects, unlike
            // Unity, which clones the template to build the list.
            m_List = new GameObject("Dropdown List", typeof(RectTransform));
            var list = (RectTransform)m_List.transform;
            list.SetParent(canvas.rootCanvas.transform, false);
            list.anchorMin = Vector2.zero; list.anchorMax = Vector2.one; list.sizeDelta = Vector2.zero;
            Vector2 under = (Vector2)list.InverseTransformPoint(transform.position) - new Vector2(0, ((RectTransform)transform).rect.height / 2 + 12);
            for (int i = 0; i < options.Count; i++)
            {
                int index = i;
                var item = new GameObject("Item " + i + ": " + options[i].text, typeof(RectTransform));
                var rt = (RectTransform)item.transform;
                rt.SetParent(list, false);
                rt.anchoredPosition = under + new Vector2(0, -24 * i); rt.sizeDelta = new Vector2(160, 20);
                item.AddComponent<Image>();
                item.AddComponent<Button>().onClick.AddListener(() => { Hide(); value = index; });
            }
        }
        public void Hide()
        {
            if (m_List != null) Destroy(m_List);
            m_List = null;
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Show(); }
    }

    public interface ILayoutElement { }
    public interface ILayoutController { }
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
        public float flexibleHeight { get; set; } = -1;
    }
    public abstract class LayoutGroup : UIBehaviour, ILayoutController
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
        protected RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        /// <summary>
        /// Gives the group's own rect size; Unity's is summed from the children, padding and
        /// spacing.
        /// </summary>
        public float preferredWidth { get { return rectTransform != null ? rectTransform.rect.width : 0f; } }
        public float preferredHeight { get { return rectTransform != null ? rectTransform.rect.height : 0f; } }
        /// <summary>The children that a layout pass places: the active ones, in order.</summary>
        protected List<RectTransform> ActiveChildren() { return transform.Cast<Transform>().OfType<RectTransform>().Where(c => c.gameObject.activeSelf).ToList(); }
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
        public bool childScaleWidth { get; set; }
        public bool childScaleHeight { get; set; }
        public bool reverseArrangement { get; set; }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        /// <summary>Unity's layout pass for a row whose children keep their own sizes (the childControl and
        /// childForceExpand flags off, upper left alignment): each active child is anchored at the upper left and placed
        /// after the one before it, spacing apart.</summary>
        void LateUpdate()
        {
            float x = padding.left;
            foreach (RectTransform c in ActiveChildren())
            {
                c.anchorMin = c.anchorMax = new Vector2(0, 1);
                c.anchoredPosition = new Vector2(x + c.sizeDelta.x * c.pivot.x, -(padding.top + c.sizeDelta.y * (1 - c.pivot.y)));
                x += c.sizeDelta.x + spacing;
            }
        }
    }
    /// <summary>
    /// Places nothing: the children of a VerticalLayoutGroup stay where they are, unlike Unity,
    /// which stacks them.
    /// </summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
        /// <summary>Unity's layout pass for the grid, from the upper left corner row by row: each active child is
        /// anchored at the upper left and placed in its cell.</summary>
        void LateUpdate()
        {
            List<RectTransform> cells = ActiveChildren();
            int columns = constraint == Constraint.FixedColumnCount ? constraintCount
                : constraint == Constraint.FixedRowCount ? Mathf.CeilToInt(cells.Count / (float)constraintCount)
                : Mathf.FloorToInt((rectTransform.rect.width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x));
            columns = Mathf.Max(1, columns);
            for (int i = 0; i < cells.Count; i++)
            {
                RectTransform c = cells[i];
                c.anchorMin = c.anchorMax = new Vector2(0, 1);
                c.sizeDelta = cellSize;
                c.anchoredPosition = new Vector2(padding.left + i % columns * (cellSize.x + spacing.x) + cellSize.x * c.pivot.x,
                    -(padding.top + i / columns * (cellSize.y + spacing.y) + cellSize.y * (1 - c.pivot.y)));
            }
        }
    }
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
        /// <summary>
        /// Never resizes the rectangle; Unity's sets it to the min or preferred size along each
        /// fitted axis.
        /// </summary>
        public void SetLayoutHorizontal() { }
        public void SetLayoutVertical() { }
    }
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None = 0, WidthControlsHeight = 1, HeightControlsWidth = 2, FitInParent = 3, EnvelopeParent = 4 }
        /// <summary>
        /// aspectMode and aspectRatio change nothing here; Unity's resizes the rectangle to keep
        /// the ratio.
        /// </summary>
        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1f;
    }
    public static class LayoutRebuilder
    {
        /// <summary>
        /// Both do nothing: in this stub, layout groups place their children only in their own
        /// LateUpdate, whereas Unity's ForceRebuildLayoutImmediate lays out the tree at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
    public static class LayoutUtility
    {
        /// <summary>
        /// Only a Graphic on the object is asked; Unity also takes values from LayoutElement and
        /// layout groups, and the highest priority wins.
        /// </summary>
        public static float GetPreferredWidth(RectTransform rect) { Graphic g = rect.GetComponent<Graphic>(); return g != null ? g.preferredWidth : rect.rect.width; }
        public static float GetPreferredHeight(RectTransform rect) { Graphic g = rect.GetComponent<Graphic>(); return g != null ? g.preferredHeight : rect.rect.height; }
    }
}
