// Stand-in for UnityEngine (plain stand-in of the engine): Time. The clock follows the host's
// EngineHost.Frame calls (deltaTime is the frame's step times timeScale); nothing reads the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;
        internal static double unscaledD;
        internal static double levelStartD;
        internal static bool inFixedStep;
        private static float frameDelta;

        internal static void Advance(float dt)
        {
            frameCount++;
            frameDelta = dt * timeScale;
            unscaledD += dt;
            timeD += frameDelta;
        }

        internal static void LevelLoaded() { levelStartD = timeD; }

        /// <summary>The frame's scaled step (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }

        public static float time { get { return (float)timeD; } }

        public static float realtimeSinceStartup { get { return (float)unscaledD; } }

        public static float timeSinceLevelLoad { get { return (float)(timeD - levelStartD); } }

        public static int frameCount { get; private set; }

        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime { get; set; } = 0.02f;
    }
}
