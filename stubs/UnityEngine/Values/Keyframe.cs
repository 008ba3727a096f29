// Stand-in for Unity's UnityEngine.Keyframe (the Unity engine cannot be had here): one key of an AnimationCurve.
namespace UnityEngine
{
    public struct Keyframe
    {
        public Keyframe(float time, float value, float inTangent = 0, float outTangent = 0)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; }
        public float value { get; }
        public float inTangent { get; }
        public float outTangent { get; }
    }
}
