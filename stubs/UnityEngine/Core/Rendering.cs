// Stand-in for Unity's rendering, particles, audio and camera (the Unity engine cannot be had here): sprites are blank
// placeholders of a size in world units, particle systems keep their play state, audio is silent, and the camera is
// orthographic over a fixed screen.
using System;
using System.Linq;

namespace UnityEngine
{
    public abstract class Renderer : Component
    {
        [field: SerializeField] public int sortingOrder { get; set; }
        public abstract Bounds bounds { get; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;

        public override Bounds bounds => transform.Box(sprite == null ? Vector3.zero : sprite.bounds.size);
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Bounds bounds { get; private set; }

        // Host call: a blank sprite of that size in world units, centred on its pivot.
        public static Sprite Create(float width, float height) => new Sprite { bounds = new Bounds(Vector3.zero, new Vector3(width, height)) };
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        [field: SerializeField] public MainModule main { get; private set; } = new MainModule();

        // The game never passes withChildren = false.
        public void Play(bool withChildren = true) => Set(true);

        public void Stop(bool withChildren = true) => Set(false);

        public void Pause(bool withChildren = true) => Set(false);

        private void Set(bool playing)
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>(true))
            {
                system.isPlaying = playing;
            }
        }

        // A class here (Unity's is a struct over the system) so that the host can set ps.main.duration.
        [Serializable]
        public sealed class MainModule
        {
            public float duration = 1;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
            }
        }
    }

    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip();
    }

    public sealed class Camera : Behaviour
    {
        [field: SerializeField] public float orthographicSize { get; set; } = 5;
        [field: SerializeField] public bool orthographic { get; set; } = true;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main => Host.Cameras.FirstOrDefault(c => !c._destroyed && c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var centre = transform.position;
            return new Vector3(centre.x + (position.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                centre.y + (position.y / Screen.height * 2 - 1) * orthographicSize, centre.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var centre = transform.position;
            return new Vector3(((position.x - centre.x) / (orthographicSize * aspect) + 1) / 2 * Screen.width,
                ((position.y - centre.y) / orthographicSize + 1) / 2 * Screen.height, position.z - centre.z);
        }
    }
}
