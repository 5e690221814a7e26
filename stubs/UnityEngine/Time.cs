// Stand-in for Unity's Time (engine stand-in, not Unity's code): fixed frame step set by the driver, scaled time.
namespace UnityEngine
{
    public sealed class Time
    {
        static float scale = 1f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }
        public static int frameCount { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }

        internal static void Reset()
        {
            time = 0f; deltaTime = 0f; fixedDeltaTime = 0.02f; scale = 1f; frameCount = 0; timeSinceLevelLoad = 0f;
        }
    }
}
