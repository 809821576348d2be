// Stand-in for the Unity engine (UnityEngine): Time, stepped by the host in frames of a fixed length.
namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            // This advances by the frame length passed in, unlike Unity, which reads the real
            // clock, so there it keeps moving while a frame stalls.
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            timeScale = 1f; deltaTime = unscaledDeltaTime = 0; time = unscaledTime = realtimeSinceStartup = 0; frameCount = 0;
        }
    }
}
