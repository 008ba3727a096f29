/*
 * Shakes the object's local position on x and y by up to ±_strength each frame until an end time,
 * then puts it back. Each Shake call sets the end time _duration from now.
 */
using System.Collections;
using UnityEngine;

namespace Assets._Scripts.Game
{
    public class CameraShake : MonoBehaviour
    {
        [SerializeField]
        private float _duration = 0.3f;
        [SerializeField]
        private float _strength = 0.15f;

        private float _endTime;
        private Coroutine _shaking;

        public void Shake()
        {
            _endTime = Time.time + _duration;
            // A call during a shake only extends it; a second coroutine would capture the shaken
            // position as its origin.
            if (_shaking == null)
                _shaking = StartCoroutine(Shaking());
        }

        private IEnumerator Shaking()
        {
            var origin = transform.localPosition;
            while (Time.time < _endTime)
            {
                transform.localPosition = origin + new Vector3(Random.Range(-_strength, _strength), Random.Range(-_strength, _strength));
                yield return null;
            }
            transform.localPosition = origin;
            _shaking = null;
        }
    }
}
