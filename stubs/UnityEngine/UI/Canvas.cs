// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): Canvas, CanvasGroup, CanvasRenderer and CanvasScaler.
// Nothing is drawn. A root screen-space canvas takes the screen's size (divided by its scale factor) as its rect; a
// CanvasScaler computes that scale factor from the screen as Unity's does; CanvasGroups fade, block and disable what
// is under them.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    /// <summary>A component that can refuse a raycast at a screen point.</summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();
        public static event WillRenderCanvases willRenderCanvases;

        [SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] Camera m_Camera;
        [SerializeField] float m_PlaneDistance = 100f;
        [SerializeField] bool m_PixelPerfect;
        [SerializeField] bool m_OverridePixelPerfect;
        [SerializeField] int m_SortingLayerID;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;
        [SerializeField] int m_TargetDisplay;
        [SerializeField] float m_ScaleFactor = 1f;
        [SerializeField] float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] float m_NormalizedSortingGridSize = 0.1f;

        static Material s_DefaultMaterial, s_ETC1Material;

        public RenderMode renderMode { get => m_RenderMode; set { m_RenderMode = value; UpdateRootRect(); } }
        public Camera worldCamera { get => m_Camera; set { m_Camera = value; UpdateRootRect(); } }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value ?? "Default"; }
        /// <summary>The UI's scale on the screen (a CanvasScaler sets it). A nested canvas reports its root's.</summary>
        public float scaleFactor
        {
            get { var root = rootCanvas; return root != null && root != this ? root.scaleFactor : m_ScaleFactor; }
            set { m_ScaleFactor = value <= 0f ? 1f : value; UpdateRootRect(); }
        }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set => m_ReferencePixelsPerUnit = value; }

        /// <summary>True when no active, enabled canvas is above this one.</summary>
        public bool isRootCanvas => ParentCanvas() == null;
        public Canvas rootCanvas
        {
            get
            {
                Canvas c = this;
                for (var p = ParentCanvas(); p != null; p = p.ParentCanvas()) c = p;
                return c;
            }
        }
        Canvas ParentCanvas()
        {
            if (gameObject == null) return null;
            for (var t = transform.parent; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<Canvas>())
                    if (c.isActiveAndEnabled) return c;
            return null;
        }
        public Rect pixelRect
        {
            get
            {
                var root = rootCanvas;
                if (root.m_RenderMode == RenderMode.ScreenSpaceCamera && root.m_Camera != null) return root.m_Camera.pixelRect;
                return new Rect(0, 0, Screen.width, Screen.height);
            }
        }

        /// <summary>The material UI graphics draw with when they have none of their own ("UI/Default").</summary>
        public static Material GetDefaultCanvasMaterial()
        {
            if (Object.IsNull(s_DefaultMaterial)) s_DefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
            return s_DefaultMaterial;
        }

        internal static void SendWillRenderCanvases() => willRenderCanvases?.Invoke();

        internal override void EngineEnable() => UpdateRootRect();
        static int s_WillRenderFrame = -1;
        internal override void EngineLate()
        {
            UpdateRootRect();
            // Once a frame, before the graphics rebuild, whoever listens hears that the canvases will render.
            if (s_WillRenderFrame != Time.frameCount) { s_WillRenderFrame = Time.frameCount; SendWillRenderCanvases(); }
        }

        /// <summary>
        /// A root canvas in screen space covers the screen: its rect is the screen size over the scale factor; an overlay
        /// canvas (or a camera canvas without a camera) sits at the screen's center in pixels, a camera canvas in front of its camera.
        /// </summary>
        internal void UpdateRootRect()
        {
            if (gameObject == null || !isActiveAndEnabled || m_RenderMode == RenderMode.WorldSpace) return;
            if (!(transform is RectTransform rt) || !isRootCanvas) return;
            float s = m_ScaleFactor <= 0f ? 1f : m_ScaleFactor;
            var size = new Vector2(Screen.width / s, Screen.height / s);
            if (rt.anchorMin != Vector2.zero) rt.anchorMin = Vector2.zero;
            if (rt.anchorMax != Vector2.zero) rt.anchorMax = Vector2.zero;
            if (rt.pivot != new Vector2(0.5f, 0.5f)) rt.pivot = new Vector2(0.5f, 0.5f);
            if (rt.sizeDelta != size) rt.sizeDelta = size;
            if (m_RenderMode == RenderMode.ScreenSpaceCamera && !Object.IsNull(m_Camera))
            {
                // In front of the camera at the plane distance, scaled so the rect fills the camera's view.
                var cam = m_Camera.transform;
                float viewHeight = m_Camera.orthographic ? 2f * m_Camera.orthographicSize
                    : 2f * m_PlaneDistance * Mathf.Tan(m_Camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
                float k = size.y > 0f ? viewHeight / size.y : 1f;
                var scale = new Vector3(k, k, k);
                if (rt.localScale != scale) rt.localScale = scale;
                var pos = cam.position + cam.forward * m_PlaneDistance;
                if (rt.position != pos) rt.position = pos;
                if (rt.rotation != cam.rotation) rt.rotation = cam.rotation;
            }
            else
            {
                var scale = new Vector3(s, s, s);
                if (rt.localScale != scale) rt.localScale = scale;
                var pos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                if (rt.position != pos) rt.position = pos;
                if (rt.rotation != Quaternion.identity) rt.rotation = Quaternion.identity;
            }
        }

        internal static void ResetStatics() { willRenderCanvases = null; s_WillRenderFrame = -1; s_DefaultMaterial = null; s_ETC1Material = null; }
    }

    /// <summary>Fades, disables and lets raycasts through everything under it.</summary>
    [DisallowMultipleComponent]
    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get => m_Alpha; set => m_Alpha = value; }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }
        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => m_BlocksRaycasts;
    }

    /// <summary>The draw state of a UI graphic: its color and alpha (what CrossFade changes), material.</summary>
    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        Material m_Material;
        Texture m_Texture;
        int m_VertexCount;

        public Color GetColor() => m_Color;
        public void SetColor(Color color) => m_Color = color;
        public float GetAlpha() => m_Color.a;
        public void SetAlpha(float alpha) { var c = m_Color; c.a = alpha; m_Color = c; }
        public void SetMaterial(Material material, Texture texture) { m_Material = material; m_Texture = texture; }
        public void SetTexture(Texture texture) => m_Texture = texture;
        public void Clear() => m_VertexCount = 0;
        internal void SetVertexCount(int count) => m_VertexCount = count;
    }

    /// <summary>Questions about what is above a UI object: canvases and canvas groups.</summary>
    internal static class UIHierarchy
    {
        /// <summary>The enabled canvas groups that act on the object, nearest first (up to one that ignores its parents).</summary>
        internal static IEnumerable<CanvasGroup> Groups(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    yield return g;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) yield break;
            }
        }
        internal static float GroupAlpha(GameObject go)
        {
            float a = 1f;
            foreach (var g in Groups(go)) a *= g.alpha;
            return a;
        }
        internal static bool GroupsAllowInteraction(GameObject go)
        {
            foreach (var g in Groups(go)) if (!g.interactable) return false;
            return true;
        }
        internal static bool GroupsBlockRaycasts(GameObject go)
        {
            foreach (var g in Groups(go)) if (!g.blocksRaycasts) return false;
            return true;
        }
        /// <summary>The nearest active, enabled canvas at or above the object.</summary>
        internal static Canvas CanvasOf(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<Canvas>())
                    if (c.isActiveAndEnabled) return c;
            return null;
        }
        /// <summary>True when a canvas at or above the object is disabled: nothing under it is drawn.</summary>
        internal static bool UnderDisabledCanvas(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<Canvas>())
                    if (!c.enabled) return true;
            return false;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Sets its canvas's scale factor from the screen size or dpi each frame, as Unity's does.</summary>
    [RequireComponent(typeof(Canvas))]
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public enum Unit { Centimeters = 0, Millimeters = 1, Inches = 2, Points = 3, Picas = 4 }

        [SerializeField] protected ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] protected float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] protected float m_ScaleFactor = 1f;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [Range(0f, 1f)] [SerializeField] protected float m_MatchWidthOrHeight;
        [SerializeField] protected Unit m_PhysicalUnit = Unit.Points;
        [SerializeField] protected float m_FallbackScreenDPI = 96f;
        [SerializeField] protected float m_DefaultSpriteDPI = 96f;
        [SerializeField] protected float m_DynamicPixelsPerUnit = 1f;

        Canvas m_Canvas;
        float m_PrevScaleFactor = 1f;
        float m_PrevReferencePixelsPerUnit = 100f;

        protected CanvasScaler() { }

        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set => m_ReferencePixelsPerUnit = value; }
        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = Mathf.Max(0.01f, value); }
        public Vector2 referenceResolution
        {
            get => m_ReferenceResolution;
            set
            {
                // A zero component would divide by zero; Unity keeps it just above zero.
                const float min = 1e-5f;
                if (value.x > -min && value.x < min) value.x = min * Mathf.Sign(value.x == 0 ? 1 : value.x);
                if (value.y > -min && value.y < min) value.y = min * Mathf.Sign(value.y == 0 ? 1 : value.y);
                m_ReferenceResolution = value;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_Canvas = GetComponent<Canvas>();
            Handle();
        }

        protected override void OnDisable()
        {
            SetScaleFactor(1f);
            SetReferencePixelsPerUnit(100f);
            base.OnDisable();
        }

        protected virtual void Update() => Handle();

        protected virtual void Handle()
        {
            if (m_Canvas == null) m_Canvas = GetComponent<Canvas>();
            if (m_Canvas == null || !m_Canvas.isRootCanvas) return;
            if (m_Canvas.renderMode == RenderMode.WorldSpace) { HandleWorldCanvas(); return; }
            switch (m_UiScaleMode)
            {
                case ScaleMode.ConstantPixelSize: HandleConstantPixelSize(); break;
                case ScaleMode.ScaleWithScreenSize: HandleScaleWithScreenSize(); break;
                case ScaleMode.ConstantPhysicalSize: HandleConstantPhysicalSize(); break;
            }
        }

        protected virtual void HandleWorldCanvas()
        {
            SetScaleFactor(m_DynamicPixelsPerUnit);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }

        protected virtual void HandleConstantPixelSize()
        {
            SetScaleFactor(m_ScaleFactor);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }

        /// <summary>Scales the reference resolution onto the screen: by width, height, a log-blend of the two, or to fit.</summary>
        protected virtual void HandleScaleWithScreenSize()
        {
            float sx = Screen.width / m_ReferenceResolution.x, sy = Screen.height / m_ReferenceResolution.y;
            float scale;
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.Expand: scale = Mathf.Min(sx, sy); break;
                case ScreenMatchMode.Shrink: scale = Mathf.Max(sx, sy); break;
                default:
                    // Blending in log space keeps the result symmetric between halving and doubling.
                    float lw = (float)Math.Log(sx, 2), lh = (float)Math.Log(sy, 2);
                    scale = (float)Math.Pow(2, Mathf.Lerp(lw, lh, m_MatchWidthOrHeight));
                    break;
            }
            SetScaleFactor(scale);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }

        protected virtual void HandleConstantPhysicalSize()
        {
            float dpi = Screen.dpi == 0 ? m_FallbackScreenDPI : Screen.dpi;
            float target;
            switch (m_PhysicalUnit)
            {
                case Unit.Centimeters: target = 2.54f; break;
                case Unit.Millimeters: target = 25.4f; break;
                case Unit.Inches: target = 1f; break;
                case Unit.Picas: target = 6f; break;
                default: target = 72f; break;
            }
            SetScaleFactor(dpi / target);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit * target / m_DefaultSpriteDPI);
        }

        protected void SetScaleFactor(float scaleFactor)
        {
            if (scaleFactor == m_PrevScaleFactor && (m_Canvas == null || m_Canvas.scaleFactor == scaleFactor)) return;
            if (m_Canvas != null) m_Canvas.scaleFactor = scaleFactor;
            m_PrevScaleFactor = scaleFactor;
        }

        protected void SetReferencePixelsPerUnit(float referencePixelsPerUnit)
        {
            if (referencePixelsPerUnit == m_PrevReferencePixelsPerUnit) return;
            if (m_Canvas != null) m_Canvas.referencePixelsPerUnit = referencePixelsPerUnit;
            m_PrevReferencePixelsPerUnit = referencePixelsPerUnit;
        }
    }
}
