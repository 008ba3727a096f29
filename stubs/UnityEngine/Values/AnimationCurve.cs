// Stand-in for Unity's UnityEngine.AnimationCurve (the Unity engine cannot be had here): keys joined by Hermite splines, clamped at
// both ends; nothing changes a curve once made, so clones share it.
using System.Linq;

namespace UnityEngine
{
    public class AnimationCurve
    {
        private readonly Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys.OrderBy(k => k.time).ToArray();
        }

        public float Evaluate(float time)
        {
            if (_keys.Length == 0)
            {
                return 0;
            }
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            for (var i = 1; i < _keys.Length; i++)
            {
                Keyframe k0 = _keys[i - 1], k1 = _keys[i];
                if (time <= k1.time)
                {
                    var dt = k1.time - k0.time;
                    var s = (time - k0.time) / dt;
                    float s2 = s * s, s3 = s2 * s;
                    return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * k0.outTangent * dt
                        + (3 * s2 - 2 * s3) * k1.value + (s3 - s2) * k1.inTangent * dt;
                }
            }
            return _keys[_keys.Length - 1].value;
        }
    }
}
