// Stand-in for the Unity engine (UnityEngine): Mesh, vertex and triangle data with the normals and bounds Unity
// derives from them. Nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object, IPlaceholderArt
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        Color[] m_Colors = new Color[0];
        Bounds m_Bounds;

        public Mesh() { }
        void IPlaceholderArt.MakePlaceholder(string resourcePath) { }

        /// <summary>Setting the vertices also recalculates the bounds.</summary>
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set
            {
                var v = value ?? new Vector3[0];
                // Per-vertex arrays that no longer match are dropped, as when a mesh is rebuilt with fewer vertices.
                if (v.Length != m_Vertices.Length)
                {
                    if (m_Normals.Length != v.Length) m_Normals = new Vector3[0];
                    if (m_Uv.Length != v.Length) m_Uv = new Vector2[0];
                    if (m_Colors.Length != v.Length) m_Colors = new Color[0];
                }
                m_Vertices = (Vector3[])v.Clone();
                RecalculateBounds();
            }
        }

        /// <summary>Indices into the vertices, three a triangle; an index out of range is refused, as Unity refuses it.</summary>
        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set
            {
                var t = value ?? new int[0];
                if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
                if (t.Any(i => i < 0 || i >= m_Vertices.Length)) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                m_Triangles = (int[])t.Clone();
                RecalculateBounds();
            }
        }

        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => SetPerVertex(ref m_Normals, value, "normals"); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => SetPerVertex(ref m_Uv, value, "uv"); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => SetPerVertex(ref m_Colors, value, "colors"); }

        void SetPerVertex<T>(ref T[] field, T[] value, string what)
        {
            var v = value ?? new T[0];
            if (v.Length != 0 && v.Length != m_Vertices.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return;
            }
            field = (T[])v.Clone();
        }

        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds();
            b.SetMinMax(min, max);
            m_Bounds = b;
        }

        /// <summary>Each vertex gets the normalized sum of the (area-weighted) normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                var face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        /// <summary>Reorders the data for the graphics card: the mesh stays the same.</summary>
        public void Optimize() { }

    }
}
