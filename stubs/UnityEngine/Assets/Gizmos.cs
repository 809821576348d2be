// Stand-in for the Unity engine (UnityEngine): Gizmos, the editor's scene-view drawing. Nothing is drawn; the color
// and matrix are kept.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }

        internal static void Reset() { color = Color.white; matrix = Matrix4x4.identity; }
    }
}
