/*
 * Sets the orthographic size so the camera shows a target width. That width is 98% of Renderer's
 * width when a Renderer is assigned, otherwise Width. Awake applies it only when IsSelfInit is
 * set.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;

namespace Assets._Scripts.Game
{
    [RequireComponent(typeof(Camera))]
    internal class CameraScaler : MonoBehaviour, IInitializable
    {
        public bool IsSelfInit;
        public Renderer Renderer;
        public float Width;

        private void Awake()
        {
            if (IsSelfInit) Init();
        }

        public void Init()
        {
            var width = Renderer ? Renderer.bounds.size.x * 0.98f : Width;
            var cam = GetComponent<Camera>();
            var screenHeight = 2f * cam.orthographicSize;
            var screenWidth = screenHeight * cam.aspect;
            // This reduces to width / (2 × aspect): a width of 10 at aspect 0.5 gives size 10.
            cam.orthographicSize = screenHeight / 2f * (width / screenWidth);
        }
    }
}
