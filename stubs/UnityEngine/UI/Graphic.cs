// Stand-in for the Unity engine (UnityEngine.UI): Graphic, MaskableGraphic and VertexHelper. Nothing is drawn: a graphic
// keeps its color and material; CrossFadeColor/CrossFadeAlpha tween its CanvasRenderer's color over scaled or unscaled
// time as a coroutine on the graphic (as Unity's tween runner does); a graphic marked dirty rebuilds its mesh
// (OnPopulateMesh into a VertexHelper) at the end of the frame when it is under a canvas.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    /// <summary>A component that changes the material a graphic draws with (a mask, for example).</summary>
    public interface IMaterialModifier
    {
        Material GetModifiedMaterial(Material baseMaterial);
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(CanvasRenderer))]
    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    public abstract class Graphic : UIBehaviour
    {
        static Texture2D s_WhiteTexture;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        [NonSerialized] CanvasRenderer m_CanvasRenderer;
        [NonSerialized] bool m_VertsDirty = true, m_MaterialDirty = true, m_LayoutDirty = true;
        [NonSerialized] Coroutine m_ColorTween;
        [NonSerialized] VertexHelper m_VertexHelper;

        protected Graphic() { }

        public static Material defaultGraphicMaterial => Canvas.GetDefaultCanvasMaterial();

        public virtual Color color
        {
            get => m_Color;
            set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); }
        }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>The nearest active, enabled canvas above the graphic.</summary>
        public Canvas canvas => gameObject == null ? null : UIHierarchy.CanvasOf(gameObject);
        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (Object.IsNull(m_CanvasRenderer))
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (m_CanvasRenderer == null && gameObject != null) m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                }
                return m_CanvasRenderer;
            }
        }

        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
        }
        /// <summary>The material after the IMaterialModifier components on the object (masks) have changed it.</summary>
        public virtual Material materialForRendering
        {
            get
            {
                var mat = material;
                foreach (var c in GetComponents<Component>())
                    if (c is IMaterialModifier m && (!(c is Behaviour b) || b.isActiveAndEnabled)) mat = m.GetModifiedMaterial(mat);
                return mat;
            }
        }
        public virtual Texture mainTexture => WhiteTexture;
        internal static Texture2D WhiteTexture
        {
            get
            {
                if (Object.IsNull(s_WhiteTexture))
                {
                    s_WhiteTexture = new Texture2D(4, 4) { name = "UnityWhite" };
                    var white = new Color[16];
                    for (int i = 0; i < white.Length; i++) white[i] = Color.white;
                    s_WhiteTexture.SetPixels(white);
                }
                return s_WhiteTexture;
            }
        }

        // ---- dirtiness and rebuild ----
        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() => m_LayoutDirty = true;
        public virtual void SetVerticesDirty() => m_VertsDirty = true;
        public virtual void SetMaterialDirty() => m_MaterialDirty = true;
        internal bool IsDirty => m_VertsDirty || m_MaterialDirty;

        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender) return;
            if (m_VertsDirty) { UpdateGeometry(); m_VertsDirty = false; }
            if (m_MaterialDirty) { UpdateMaterial(); m_MaterialDirty = false; }
        }

        protected virtual void UpdateMaterial()
        {
            if (!IsActive()) return;
            canvasRenderer.SetMaterial(materialForRendering, mainTexture);
        }

        /// <summary>Asks the graphic for its mesh (OnPopulateMesh); the vertex count is kept on the canvas renderer.</summary>
        protected virtual void UpdateGeometry()
        {
            m_VertexHelper ??= new VertexHelper();
            var vh = m_VertexHelper;
            if (rectTransform != null && rectTransform.rect.width >= 0 && rectTransform.rect.height >= 0) OnPopulateMesh(vh);
            else vh.Clear();
            foreach (var c in GetComponents<Component>())
                if (c is IMeshModifier m && (!(c is Behaviour b) || b.isActiveAndEnabled)) m.ModifyMesh(vh);
            canvasRenderer.SetVertexCount(vh.currentVertCount);
        }

        /// <summary>Fills the mesh: by default one quad over the rect, in the graphic's color.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>Rebuilds the graphic now if it is dirty and under a canvas (the end of frame does the same).</summary>
        internal void RebuildIfDirty()
        {
            if (!IsActive() || !IsDirty || canvas == null) return;
            try { Rebuild(CanvasUpdate.PreRender); }
            catch (Exception e) { m_VertsDirty = m_MaterialDirty = false; Engine.ReportException(e); }
        }

        internal override void EngineLate() => RebuildIfDirty();

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }
        protected override void OnDisable()
        {
            if (!Object.IsNull(m_CanvasRenderer)) m_CanvasRenderer.Clear();
            base.OnDisable();
        }

        public Rect GetPixelAdjustedRect() => rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);

        // ---- cross fades ----
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);

        /// <summary>
        /// Tweens the canvas renderer's color (RGB, alpha or both) to the target over the duration, on unscaled time when
        /// ignoreTimeScale. A new fade replaces the running one; an inactive graphic, or a zero duration, takes the target at once.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            var cr = canvasRenderer;
            if (cr == null || (!useRGB && !useAlpha)) return;
            var from = cr.GetColor();
            Color Blend(float p)
            {
                var c = Color.Lerp(from, targetColor, p);
                if (!useRGB) { c.r = from.r; c.g = from.g; c.b = from.b; }
                if (!useAlpha) c.a = from.a;
                return c;
            }
            StopColorTween();
            if (Blend(1f) == from) return;
            if (!IsActive() || duration <= 0f) { cr.SetColor(Blend(1f)); return; }
            m_ColorTween = StartCoroutine(ColorTween(Blend, duration, ignoreTimeScale));
        }

        IEnumerator ColorTween(Func<float, Color> blend, float duration, bool unscaled)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetColor(blend(Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            canvasRenderer.SetColor(blend(1f));
            m_ColorTween = null;
        }

        void StopColorTween()
        {
            if (m_ColorTween != null) { StopCoroutine(m_ColorTween); m_ColorTween = null; }
        }

        /// <summary>Tweens the canvas renderer's alpha (not Graphic.color) to the value over the duration.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) =>
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);

        public override string ToString() => name + " (" + GetType().FullName + ")";
    }

    /// <summary>A graphic that a mask can clip. Without masks in the scene it draws with its own material.</summary>
    public abstract class MaskableGraphic : Graphic, IMaterialModifier
    {
        protected MaskableGraphic() { }

        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
    }

    /// <summary>A component that changes a graphic's mesh after OnPopulateMesh.</summary>
    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
        public Vector4 tangent;
    }

    /// <summary>The mesh a graphic builds: vertex streams and triangle indices.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public VertexHelper() { }

        public int currentVertCount => m_Verts.Count;

        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0, Vector2 uv1, Vector3 normal, Vector4 tangent) =>
            m_Verts.Add(new UIVertex { position = position, color = color, uv0 = uv0, uv1 = uv1, normal = normal, tangent = tangent });
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) =>
            AddVert(position, color, uv0, Vector2.zero, Vector3.back, new Vector4(1f, 0f, 0f, -1f));

        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
    }
}
