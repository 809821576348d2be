// Stand-in for the Unity engine (UnityEngine): Ray, Plane and RaycastHit geometry types. Own code written from the game's callers.
using System;

namespace UnityEngine
{
    /// <summary>Half-line from an origin; the direction is always stored normalized.</summary>
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }

        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;

        public override string ToString() => ToString("F1");
        public string ToString(string format) => "Origin: " + m_Origin.ToString(format) + ", Dir: " + m_Direction.ToString(format);
    }

    /// <summary>
    /// Infinite plane: the points p with Dot(normal, p) + distance == 0. The normal is unit length and
    /// 'distance' is the signed distance from the plane to the origin measured along the normal.
    /// </summary>
    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        /// <summary>Plane through a, b, c; the normal is Cross(b - a, c - a), i.e. the front side sees them clockwise.</summary>
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            m_Normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
            m_Distance = -Vector3.Dot(m_Normal, a);
        }

        public Vector3 normal { get => m_Normal; set => m_Normal = value; }

        /// <summary>Signed distance: positive on the side the normal points to.</summary>
        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(m_Normal, point) + m_Distance;

        /// <summary>
        /// Distance along the ray to the plane. False when the ray is parallel (enter = 0) or when the
        /// plane is behind the origin (enter is then the negative distance).
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }

        public override string ToString() => ToString("F1");
        public string ToString(string format) => "(normal:" + m_Normal.ToString(format) + ", distance:" + VecFmt.F(m_Distance, format) + ")";
    }

    /// <summary>Result of a physics raycast.</summary>
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }
}
