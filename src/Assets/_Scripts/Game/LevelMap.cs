/*
 * Holds the ground renderer that GameController passes on to CameraScaler.
 */
using UnityEngine;

namespace Assets._Scripts.Game
{
    class LevelMap : MonoBehaviour
    {
        public Renderer GroundRenderer;

    }
}
