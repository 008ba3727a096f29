// Stand-in for Unity's UnityEngine.Screen and SleepTimeout (the Unity engine cannot be had here): a fixed 1920x1080 screen.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }
}
