// Stand-in for the Unity engine (UnityEngine): colliders, Rigidbody and the Physics queries. There is no simulation:
// colliders have shapes and world bounds, rays and overlaps are tested against them, and each frame (before Update) the
// trigger colliders are compared with the other colliders (one side with a Rigidbody, as Unity asks) to send
// OnTriggerEnter / OnTriggerStay / OnTriggerExit. A pair whose collider is disabled, deactivated or destroyed is
// forgotten without OnTriggerExit, as older Unity versions do; a later overlap is a new Enter.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        [SerializeField] float m_ContactOffset = 0.01f;

        /// <summary>A disabled collider is out of the physics scene: no queries, no triggers.</summary>
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (!value) Triggers.Forget(this); }
        }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        /// <summary>The Rigidbody on this object or the nearest parent with one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>Live in the physics scene: enabled, on an active object, not destroyed.</summary>
        internal bool InScene => !m_Destroyed && m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;

        /// <summary>World-space axis-aligned bounds of the shape.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>A ray against this collider alone; a ray that starts inside does not hit it (as in Unity).</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!InScene) return false;
            if (!Intersect(ray, out float distance, out Vector3 normal) || distance < 0f || distance > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = this };
            return true;
        }

        /// <summary>The shape's entry distance and face normal; a negative distance means the ray starts inside.</summary>
        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal) => Physics.IntersectBounds(bounds, ray, out distance, out normal);

        /// <summary>The closest point of the shape to position (the position itself when inside).</summary>
        public virtual Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        internal override void EnginePhysics() => Triggers.Step();
        internal override void EngineDisable() => Triggers.Forget(this);
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        [Obsolete("Use BoxCollider.size instead.")] public Vector3 extents { get => m_Size * 0.5f; set => m_Size = value * 2f; }

        Bounds Local => new Bounds(m_Center, new Vector3(Math.Abs(m_Size.x), Math.Abs(m_Size.y), Math.Abs(m_Size.z)));
        public override Bounds bounds => Physics.TransformBounds(Local, transform.localToWorldMatrix);

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            var t = transform;
            var toLocal = t.worldToLocalMatrix;
            var local = new Ray(toLocal.MultiplyPoint3x4(ray.origin), Vector3.forward);
            // Keep the world parameter: p(d) = o + d * dir maps to o' + d * dir' with the unnormalized local direction.
            var dir = toLocal.MultiplyVector(ray.direction);
            if (!Physics.Slab(Local, local.origin, dir, out distance, out var localNormal)) { normal = Vector3.zero; return false; }
            normal = toLocal.transpose.MultiplyVector(localNormal).normalized;
            return true;
        }
        public override Vector3 ClosestPoint(Vector3 position)
        {
            var t = transform;
            var p = t.InverseTransformPoint(position);
            var b = Local;
            if (b.Contains(p)) return position;
            return t.TransformPoint(b.ClosestPoint(p));
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }

        internal Vector3 WorldCenter => transform.TransformPoint(m_Center);
        internal float WorldRadius { get { var s = transform.lossyScale; return Math.Abs(m_Radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        public override Bounds bounds { get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(2 * r, 2 * r, 2 * r)); } }

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            var c = WorldCenter; float r = WorldRadius;
            var oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
            float disc = b * b - q;
            normal = Vector3.zero; distance = 0f;
            if (disc < 0f) return false;
            float s = (float)Math.Sqrt(disc);
            float t0 = -b - s, t1 = -b + s;
            if (t1 < 0f) return false;
            distance = q <= 0f ? -1f : t0;              // inside: no hit
            if (distance >= 0f) normal = (ray.GetPoint(distance) - c).normalized;
            return true;
        }
        public override Vector3 ClosestPoint(Vector3 position)
        {
            var c = WorldCenter; float r = WorldRadius;
            var d = position - c;
            return d.magnitude <= r ? position : c + d.normalized * r;
        }
    }

    /// <summary>
    /// This capsule has no Intersect override, so a ray is tested against its world axis-aligned
    /// bounding box rather than the rounded shape. In this stub a ray can therefore hit the empty
    /// corners of that box, unlike Unity, which tests the true capsule.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        /// <summary>The axis of the capsule: 0 X, 1 Y, 2 Z.</summary>
        public int direction { get => m_Direction; set => m_Direction = value; }

        /// <summary>The world segment between the centres of the end spheres, and the world radius.</summary>
        internal void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            var t = transform;
            var s = t.lossyScale;
            int axis = Mathf.Clamp(m_Direction, 0, 2);
            float axisScale = Math.Abs(s[axis]);
            float radiusScale = 0f;
            for (int i = 0; i < 3; i++) if (i != axis) radiusScale = Math.Max(radiusScale, Math.Abs(s[i]));
            r = Math.Abs(m_Radius) * radiusScale;
            float half = Math.Max(0f, Math.Abs(m_Height) * axisScale * 0.5f - r);
            var c = t.TransformPoint(m_Center);
            var up = Vector3.zero; up[axis] = 1f;
            var dir = (t.rotation * up).normalized;
            a = c - dir * half; b = c + dir * half;
        }
        public override Bounds bounds
        {
            get
            {
                Segment(out var a, out var b, out float r);
                var box = new Bounds(a, new Vector3(2 * r, 2 * r, 2 * r));
                box.Encapsulate(new Bounds(b, new Vector3(2 * r, 2 * r, 2 * r)));
                return box;
            }
        }
        public override Vector3 ClosestPoint(Vector3 position)
        {
            Segment(out var a, out var b, out float r);
            var ab = b - a;
            float k = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(position - a, ab) / ab.sqrMagnitude) : 0f;
            var onAxis = a + ab * k;
            var d = position - onAxis;
            return d.magnitude <= r ? position : onAxis + d.normalized * r;
        }
    }

    /// <summary>Rigidbody state: there is no simulation, the values are kept and read back.</summary>
    public sealed class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_Drag;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] RigidbodyInterpolation m_Interpolate;
        [SerializeField] CollisionDetectionMode m_CollisionDetection;
        [SerializeField] RigidbodyConstraints m_Constraints;
        bool m_Sleeping;

        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void Sleep() { m_Sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }

        internal override void EnginePhysics() => Triggers.Step();
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        /// <summary>Whether queries hit trigger colliders by default.</summary>
        public static bool queriesHitTriggers { get; set; } = true;

        // ---------------------------------------------------------------- rays
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(ray, out _, maxDistance, layerMask, queryTriggerInteraction);
        /// <summary>The nearest hit among the enabled colliders in the layer mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = default;
            if (hits.Length == 0) return false;
            hitInfo = hits.OrderBy(h => h.distance).First();
            return true;
        }
        /// <summary>Every collider the ray hits (in no particular order, as in Unity).</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var list = new List<RaycastHit>();
            foreach (var c in Colliders(layerMask, queryTriggerInteraction))
                if (c.Raycast(ray, out var hit, maxDistance)) list.Add(hit);
            return list.ToArray();
        }

        // ---------------------------------------------------------------- overlaps

        static readonly HashSet<(int, int)> s_Ignored = new HashSet<(int, int)>();
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) => s_Ignored.Contains(Key(collider1, collider2));
        static (int, int) Key(Collider a, Collider b) { int x = a.GetInstanceID(), y = b.GetInstanceID(); return x < y ? (x, y) : (y, x); }

        // ---------------------------------------------------------------- helpers
        internal static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.m_Components.ToArray())
                    if (c is Collider col && col.InScene && (triggers || !col.isTrigger)) yield return col;
            }
        }

        /// <summary>The axis-aligned box around a box carried through a matrix.</summary>
        internal static Bounds TransformBounds(Bounds local, Matrix4x4 m)
        {
            var c = m.MultiplyPoint3x4(local.center);
            var e = local.extents;
            var ext = new Vector3(
                Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
                Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
                Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
            return new Bounds(c, ext * 2f);
        }

        /// <summary>Slab test against a box: the entry distance (negative when the origin is inside) and the entry face normal.</summary>
        internal static bool Slab(Bounds box, Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            Vector3 lo = box.min, hi = box.max;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1; float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-12f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i]) { distance = 0f; normal = Vector3.zero; return false; }
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
                float s = -1f;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
                if (t1 > tMin) { tMin = t1; axis = i; sign = s; }
                tMax = Math.Min(tMax, t2);
            }
            normal = Vector3.zero;
            if (tMax < tMin || tMax < 0f) { distance = 0f; return false; }
            distance = tMin;
            if (axis >= 0) normal[axis] = sign;
            return true;
        }
        internal static bool IntersectBounds(Bounds b, Ray ray, out float distance, out Vector3 normal) => Slab(b, ray.origin, ray.direction, out distance, out normal);
    }

    /// <summary>The trigger pairs: compared once a frame, before Update.</summary>
    internal static class Triggers
    {
        static readonly Dictionary<(Collider, Collider), bool> s_Pairs = new Dictionary<(Collider, Collider), bool>();
        static int s_LastFrame = -1;
        static bool s_Running;

#pragma warning disable CA2255 // the stand-in registers its reset hook when the assembly loads
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Host.s_ResetHooks.Add(() =>
        {
            s_Pairs.Clear(); s_LastFrame = -1;
            Physics.queriesHitTriggers = true; Physics.gravity = new Vector3(0f, -9.81f, 0f);
        });
#pragma warning restore CA2255

        static (Collider, Collider) Key(Collider a, Collider b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        internal static void Forget(Collider c)
        {
            foreach (var k in s_Pairs.Keys.Where(k => k.Item1 == (object)c || k.Item2 == (object)c).ToArray()) s_Pairs.Remove(k);
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa) return (b.ClosestPoint(sa.WorldCenter) - sa.WorldCenter).magnitude <= sa.WorldRadius;
            if (b is SphereCollider sb) return (a.ClosestPoint(sb.WorldCenter) - sb.WorldCenter).magnitude <= sb.WorldRadius;
            // Any pair without a sphere, such as box with box, box with capsule or capsule with
            // capsule, counts as overlapping when their world axis-aligned bounds meet. Two
            // rotated boxes can then trigger in this stub while still apart, unlike Unity, which
            // tests the actual shapes.
            return a.bounds.Intersects(b.bounds);
        }

        internal static void Step()
        {
            // Trigger pairs are compared at most once a frame, through whichever collider or
            // Rigidbody reaches this first that frame. In Unity, trigger checks run in each fixed
            // physics step, which can happen zero or several times in one frame.
            if (s_Running || Time.frameCount == s_LastFrame) return;
            s_LastFrame = Time.frameCount;
            s_Running = true;
            try { Compare(); }
            finally { s_Running = false; }
        }

        static void Compare()
        {
            var all = new List<Collider>();
            foreach (var go in Engine.LiveObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.m_Components)
                        if (c is Collider col && col.InScene) all.Add(col);
            var rigidbodies = all.ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    var a = all[i]; var b = all[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    var ra = rigidbodies[a]; var rb = rigidbodies[b];
                    if (ra == null && rb == null) continue;
                    if (ra != null && ra == rb) continue;               // parts of one body
                    if (Physics.GetIgnoreCollision(a, b)) continue;
                    if (Overlap(a, b)) now.Add(Key(a, b));
                }
            var before = s_Pairs.Keys.ToList();
            var entered = now.Where(k => !s_Pairs.ContainsKey(k)).ToList();
            var stayed = now.Where(k => s_Pairs.ContainsKey(k)).ToList();
            var exited = before.Where(k => !now.Contains(k)).ToList();
            s_Pairs.Clear();
            foreach (var k in now) s_Pairs[k] = true;

            foreach (var (a, b) in entered) SendBoth("OnTriggerEnter", a, b);
            foreach (var (a, b) in stayed) SendBoth("OnTriggerStay", a, b);
            foreach (var (a, b) in exited)
                if (a.InScene && b.InScene) SendBoth("OnTriggerExit", a, b);   // a collider that left the scene is forgotten silently
        }

        static void SendBoth(string message, Collider a, Collider b)
        {
            Send(message, a, b);
            Send(message, b, a);
        }
        /// <summary>To the scripts on the collider's object and on its Rigidbody's object; disabled scripts get trigger messages too, as in Unity.</summary>
        static void Send(string message, Collider self, Collider other)
        {
            if (self.m_Destroyed || other.m_Destroyed) return;
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Awoken) Messages.Call(mb, message, other);
        }
    }
}
