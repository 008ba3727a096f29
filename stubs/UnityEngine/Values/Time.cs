// Stand-in for Unity's UnityEngine.Time (the Unity engine cannot be had here): game time, set by the frame loop.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => 1f / 60;
    }
}
