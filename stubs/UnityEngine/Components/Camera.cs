// Stand-in for the Unity engine (UnityEngine): Camera. Nothing is drawn; a camera keeps its projection (orthographic size
// or field of view, aspect, clip planes, viewport rect) and converts between world, viewport and screen space with
// Unity's conventions: the camera looks along its transform's +Z, the screen and viewport origin is bottom-left, and a
// screen or viewport z is the distance in front of the camera. Camera.main is the first enabled camera on an active
// object tagged "MainCamera".
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] float m_Depth;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] int m_EventMask = -1;
        [SerializeField] Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] bool m_UseOcclusionCulling = true;
        [SerializeField] bool m_AllowHDR = true;
        [SerializeField] bool m_AllowMSAA = true;
        [SerializeField] int m_TargetDisplay;
        float m_Aspect = -1f;   // negative: from the pixel rect

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = Mathf.Clamp(value, 1e-5f, 179f); }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }

        /// <summary>Width over height: the pixel rect's unless set (ResetAspect goes back to it).</summary>
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                var r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set => m_Aspect = value;
        }

        /// <summary>The viewport rect, normalized (0..1) in the target.</summary>
        public Rect rect
        {
            get => m_Rect;
            set
            {
                float xMin = Mathf.Clamp01(value.xMin), yMin = Mathf.Clamp01(value.yMin), xMax = Mathf.Clamp01(value.xMax), yMax = Mathf.Clamp01(value.yMax);
                m_Rect = Rect.MinMaxRect(xMin, yMin, Math.Max(xMin, xMax), Math.Max(yMin, yMax));
            }
        }
        float TargetWidth => m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
        float TargetHeight => m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
        /// <summary>The viewport rect in pixels of the screen (or target texture).</summary>
        public Rect pixelRect
        {
            get => new Rect(m_Rect.x * TargetWidth, m_Rect.y * TargetHeight, m_Rect.width * TargetWidth, m_Rect.height * TargetHeight);
            set
            {
                float w = TargetWidth, h = TargetHeight;
                m_Rect = new Rect(w > 0 ? value.x / w : 0, h > 0 ? value.y / h : 0, w > 0 ? value.width / w : 0, h > 0 ? value.height / h : 0);
            }
        }

        public Vector3 velocity => Vector3.zero;

        // ---------------------------------------------------------------- conversions
        /// <summary>A world point in the camera's own frame (x right, y up, z forward), ignoring the transform's scale.</summary>
        Vector3 ToCamera(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        Vector3 FromCamera(Vector3 local) => transform.position + transform.rotation * local;
        float TanHalfFov => (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad * 0.5);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var q = ToCamera(position);
            if (m_Orthographic)
            {
                float h = m_OrthographicSize, w = h * aspect;
                return new Vector3((q.x / w + 1f) * 0.5f, (q.y / h + 1f) * 0.5f, q.z);
            }
            float t = TanHalfFov, z = Math.Abs(q.z) < 1e-12f ? 1e-12f : q.z;
            return new Vector3((q.x / (z * t * aspect) + 1f) * 0.5f, (q.y / (z * t) + 1f) * 0.5f, q.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float x = position.x * 2f - 1f, y = position.y * 2f - 1f, z = position.z;
            if (m_Orthographic)
            {
                float h = m_OrthographicSize, w = h * aspect;
                return FromCamera(new Vector3(x * w, y * h, z));
            }
            float t = TanHalfFov;
            return FromCamera(new Vector3(x * z * t * aspect, y * z * t, z));
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.width != 0 ? (position.x - r.x) / r.width : 0f, r.height != 0 ? (position.y - r.y) / r.height : 0f, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        /// <summary>A ray from the near plane through the viewport point (along the view direction for an orthographic camera).</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            var origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            var dir = m_Orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, dir);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        // ---------------------------------------------------------------- rendering (nothing is drawn)
        /// <summary>The camera rendering now: set only while Render runs.</summary>
        public static Camera current { get; private set; }

        // ---------------------------------------------------------------- the cameras
        static IEnumerable<Camera> Enabled() =>
            Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<Camera>()).Where(c => !c.m_Destroyed && c.m_Enabled);

        /// <summary>The first enabled camera on an active object tagged "MainCamera"; null when none.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.LiveObjects())
                {
                    if (!go.CompareTag("MainCamera") || !go.activeInHierarchy) continue;
                    foreach (var c in go.m_Components)
                        if (c is Camera cam && !cam.m_Destroyed && cam.m_Enabled) return cam;
                }
                return null;
            }
        }
        public static Camera[] allCameras => Enabled().ToArray();
        static Camera[] s_FrameCameras;
        static int s_FrameCamerasFrame = -1;
        /// <summary>The enabled cameras, found once a frame (for the renderers' pass after LateUpdate).</summary>
        internal static void ForgetFrameCameras() { s_FrameCameras = null; s_FrameCamerasFrame = -1; }
        internal static Camera[] FrameCameras()
        {
            if (s_FrameCameras == null || s_FrameCamerasFrame != Time.frameCount) { s_FrameCameras = allCameras; s_FrameCamerasFrame = Time.frameCount; }
            return s_FrameCameras;
        }
    }

    internal static class CameraReset
    {
#pragma warning disable CA2255 // the stand-in registers its reset hook when the assembly loads
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Host.s_ResetHooks.Add(Camera.ForgetFrameCameras);
#pragma warning restore CA2255
    }
}
