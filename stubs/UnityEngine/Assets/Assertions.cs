// Stand-in for the Unity engine (UnityEngine.Assertions): Assert, whose raiseExceptions setting the game sets.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static bool raiseExceptions = false;

        internal static void Reset() => raiseExceptions = false;
    }
}
