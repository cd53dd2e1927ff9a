// Stand-in for the Unity engine's Time: a fixed frame of 1/60 s advanced by the frame loop.
namespace UnityEngine
{
    public static class Time
    {
        internal static int frame;

        public static float deltaTime { get { return EngineLoop.FrameTime * timeScale; } }
        public static float unscaledDeltaTime { get { return EngineLoop.FrameTime; } }
        public static float time { get { return (float)(frame * (double)EngineLoop.FrameTime); } }
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get { return frame; } }
        public static float timeScale { get; set; } = 1f;
    }
}
