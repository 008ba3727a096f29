// Stand-in for Unity's UnityEngine.SceneManagement (the Unity engine cannot be had here): a load asked for is done at the
// start of the next frame (async: once allowSceneActivation is true) by the builder that the host registered.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public class AsyncOperation
    {
        /// <summary>
        /// Unlike Unity's AsyncOperation, this one has no isDone, progress or completed event; it
        /// can only hold back activation.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class SceneManager
    {
        private static Scene _active;
        private static string _pendingName;
        private static AsyncOperation _pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            _pendingName = sceneName;
            return _pending = new AsyncOperation();
        }

        // Destroys what is not kept, builds the new scene with Awake/OnEnable held back, then wakes it.
        internal static void LoadPending()
        {
            if (_pending == null || !_pending.allowSceneActivation)
            {
                return;
            }
            _pending = null;
            if (!Host.Scenes.TryGetValue(_pendingName, out var build))
            {
                Debug.LogError("Scene '" + _pendingName + "' couldn't be loaded because the host has not registered it");
                return;
            }
            foreach (var go in Host.Objects.Where(o => !o._destroyed && o.transform._parent is null && !o._keep).ToArray())
            {
                go.Destroy();
            }
            if (_active.name != null)
            {
                Host.Try(() => sceneUnloaded?.Invoke(_active));
            }
            _active = new Scene { name = _pendingName };
            Host.Hold++;
            Host.Try(build);
            Host.Hold--;
            foreach (var go in Host.Objects.Where(o => !o._destroyed && o.transform._parent is null && o._activeSelf).ToArray())
            {
                Host.Activate(go);
            }
            Host.Try(() => sceneLoaded?.Invoke(_active, LoadSceneMode.Single));
        }

        internal static void Reset()
        {
            _active = default;
            _pending = null;
        }
    }
}
