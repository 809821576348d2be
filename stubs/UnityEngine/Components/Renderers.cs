// Stand-in for the Unity engine (UnityEngine): Renderer, MeshRenderer, MeshFilter, SpriteRenderer and Light. Nothing is
// drawn: a renderer keeps its materials (Renderer.material is the renderer's own copy, made once, like Unity's), sorting
// and shadow settings, and has world bounds from its mesh or sprite; it is visible when its bounds are in the view of an
// enabled camera, and then OnWillRenderObject goes to its object's scripts each frame after LateUpdate.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
}

namespace UnityEngine
{
    /// <summary>
    /// Unity's Renderer also has materials and sharedMaterials arrays; this stub reaches only the
    /// first slot, through material and sharedMaterial.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;
        [SerializeField] ShadowCastingMode m_CastShadows = ShadowCastingMode.On;
        /// <summary>
        /// Receive-shadow, lightmap-index and probe-usage settings are only stored here, with no
        /// public property, whereas Unity's Renderer exposes receiveShadows, lightmapIndex,
        /// lightProbeUsage and reflectionProbeUsage.
        /// </summary>
        [SerializeField] bool m_ReceiveShadows = true;
        [SerializeField] int m_LightmapIndex = -1;
        [SerializeField] LightProbeUsage m_LightProbeUsage = LightProbeUsage.BlendProbes;
        [SerializeField] ReflectionProbeUsage m_ReflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
        /// <summary>The material slots that hold this renderer's own copy (made by .material / .materials).</summary>
        bool[] m_Owned = new bool[0];

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = string.IsNullOrEmpty(value) ? "Default" : value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public ShadowCastingMode shadowCastingMode { get => m_CastShadows; set => m_CastShadows = value; }
        [Obsolete("Property castShadows has been deprecated. Use shadowCastingMode instead.")]
        public bool castShadows { get => m_CastShadows != ShadowCastingMode.Off; set => m_CastShadows = value ? ShadowCastingMode.On : ShadowCastingMode.Off; }
        public Matrix4x4 localToWorldMatrix => transform.localToWorldMatrix;
        public Matrix4x4 worldToLocalMatrix => transform.worldToLocalMatrix;

        // ---------------------------------------------------------------- materials
        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { SetSlot(0, value, false); }
        }
        /// <summary>The first material as this renderer's own copy: the shared material is copied on first use, then kept.</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) return null;
                return Own(0);
            }
            set { SetSlot(0, value, true); }
        }

        Material Own(int i)
        {
            if (m_Owned.Length != m_Materials.Length) Array.Resize(ref m_Owned, m_Materials.Length);
            var shared = m_Materials[i];
            if (shared == null || m_Owned[i]) return shared;
            var copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            m_Materials[i] = copy;
            m_Owned[i] = true;
            return copy;
        }
        void SetSlot(int i, Material m, bool owned)
        {
            if (m_Materials.Length <= i) { Array.Resize(ref m_Materials, i + 1); }
            if (m_Owned.Length != m_Materials.Length) Array.Resize(ref m_Owned, m_Materials.Length);
            m_Materials[i] = m;
            m_Owned[i] = owned;
        }

        // ---------------------------------------------------------------- bounds and visibility
        /// <summary>The bounds in the object's own space (from the mesh or sprite); null when it has none.</summary>
        internal virtual Bounds? LocalBounds => null;

        /// <summary>World-space axis-aligned bounds: the local bounds' corners through the transform.</summary>
        public Bounds bounds
        {
            get
            {
                var local = LocalBounds;
                var t = transform;
                if (local == null) return new Bounds(t.position, Vector3.zero);
                return Physics.TransformBounds(local.Value, t.localToWorldMatrix);
            }
        }

        /// <summary>True when the renderer is on and its bounds are in the view of an enabled camera that draws its layer.</summary>
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy && Camera.allCameras.Any(SeenBy);

        internal bool SeenBy(Camera cam)
        {
            if ((cam.cullingMask & (1 << gameObject.layer)) == 0) return false;
            var b = bounds;
            var min = b.min; var max = b.max;
            float vxMin = float.PositiveInfinity, vxMax = float.NegativeInfinity, vyMin = float.PositiveInfinity, vyMax = float.NegativeInfinity;
            float zMin = float.PositiveInfinity, zMax = float.NegativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                var v = cam.WorldToViewportPoint(corner);
                zMin = Math.Min(zMin, v.z); zMax = Math.Max(zMax, v.z);
                if (v.z <= 0f && !cam.orthographic) { vxMin = Math.Min(vxMin, -1e9f); vxMax = Math.Max(vxMax, 1e9f); vyMin = Math.Min(vyMin, -1e9f); vyMax = Math.Max(vyMax, 1e9f); continue; }
                vxMin = Math.Min(vxMin, v.x); vxMax = Math.Max(vxMax, v.x); vyMin = Math.Min(vyMin, v.y); vyMax = Math.Max(vyMax, v.y);
            }
            if (zMax < cam.nearClipPlane || zMin > cam.farClipPlane) return false;
            return vxMax >= 0f && vxMin <= 1f && vyMax >= 0f && vyMin <= 1f;
        }

        /// <summary>Before the frame is drawn (after LateUpdate): OnWillRenderObject for each camera that sees the renderer.</summary>
        internal override void EngineLate()
        {
            if (!m_Enabled) return;
            foreach (var cam in Camera.FrameCameras())
            {
                if (cam.m_Destroyed || !cam.isActiveAndEnabled || !SeenBy(cam)) continue;
                foreach (var c in gameObject.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.isActiveAndEnabled) Messages.Call(mb, "OnWillRenderObject");
                if (m_Destroyed || !gameObject.activeInHierarchy) return;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds? LocalBounds
        {
            get
            {
                var f = GetComponent<MeshFilter>();
                var mesh = f != null ? f.sharedMesh : null;
                return mesh != null ? mesh.bounds : (Bounds?)null;
            }
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        bool m_Owned;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_Owned = false; } }
        /// <summary>The filter's own mesh: a new empty mesh when there is none, a copy of a shared one on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_Owned = true; }
                else if (!m_Owned)
                {
                    // The copy carries only vertices, triangles, normals, uv, colors and bounds,
                    // so tangents, further UV sets and sub-meshes of the shared mesh are not
                    // carried over, unlike Unity, which duplicates the whole mesh.
                    var src = m_Mesh;
                    var copy = new Mesh { name = src.name + " Instance" };
                    copy.vertices = src.vertices;
                    copy.triangles = src.triangles;
                    copy.normals = src.normals;
                    copy.uv = src.uv;
                    copy.colors = src.colors;
                    copy.bounds = src.bounds;
                    m_Mesh = copy; m_Owned = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
    public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        /// <summary>
        /// Flip, draw mode and mask interaction have no public property here, unlike Unity's
        /// SpriteRenderer with flipX, flipY, drawMode and maskInteraction; the flips and draw mode
        /// still shape LocalBounds.
        /// </summary>
        [SerializeField] bool m_FlipX, m_FlipY;
        [SerializeField] SpriteDrawMode m_DrawMode;
        [SerializeField] Vector2 m_Size = Vector2.one;
        [SerializeField] SpriteMaskInteraction m_MaskInteraction;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public Vector2 size { get => m_DrawMode == SpriteDrawMode.Simple && m_Sprite != null ? (Vector2)m_Sprite.bounds.size : m_Size; set => m_Size = value; }

        internal override Bounds? LocalBounds
        {
            get
            {
                if (m_Sprite == null) return null;
                var b = m_Sprite.bounds;
                if (m_DrawMode != SpriteDrawMode.Simple) b = new Bounds(b.center, new Vector3(m_Size.x, m_Size.y, b.size.z));
                if (m_FlipX) b.center = new Vector3(-b.center.x, b.center.y, b.center.z);
                if (m_FlipY) b.center = new Vector3(b.center.x, -b.center.y, b.center.z);
                return b;
            }
        }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }

    /// <summary>
    /// Range, spot angle, bounce intensity, shadows, shadow strength, cookie and cookie size are
    /// kept only as fields, while Unity's Light exposes each of them as a public property.
    /// </summary>
    public sealed class Light : Behaviour
    {
        [SerializeField] LightType m_Type = LightType.Point;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1f;
        [SerializeField] float m_Range = 10f;
        [SerializeField] float m_SpotAngle = 30f;
        [SerializeField] float m_BounceIntensity = 1f;
        [SerializeField] LightShadows m_Shadows;
        [SerializeField] float m_ShadowStrength = 1f;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] LightRenderMode m_RenderMode;
        [SerializeField] Texture m_Cookie;
        [SerializeField] float m_CookieSize = 10f;

        public LightType type { get => m_Type; set => m_Type = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public float intensity { get => m_Intensity; set => m_Intensity = Math.Max(0f, value); }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public LightRenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
    }
}
