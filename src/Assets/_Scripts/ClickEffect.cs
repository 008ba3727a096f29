/*
 * Plays the assigned particle system, with its children, on request.
 */
using UnityEngine;

namespace Assets._Scripts
{
    internal class ClickEffect : MonoBehaviour
    {
        public ParticleSystem Effect;

        public void Play()
        {
            Effect.Play(true);
        }
    }
}
