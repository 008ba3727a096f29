// Stand-in for Unity's UnityEngine.Handheld (the Unity engine cannot be had here): vibration is printed.
namespace UnityEngine
{
    public static class Handheld
    {
        public static void Vibrate() => Debug.Log("Handheld.Vibrate()");
    }
}
