// Stand-in for Unity's player loop (the Unity engine cannot be had here): Host runs frames of 1/60 s of game time, loads
// the scenes the host registers and feeds the player's touches and clicks; Debug writes to Host.Out, Input reads the touch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static TextWriter Out = Console.Out;
        internal static int Hold;
        internal static long Frame;
        internal static Vector3? Touch;
        internal static Vector3 MousePosition;
        private static Vector3? _nextTouch;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> Colliders = new List<Collider2D>();
        internal static readonly List<Animator> Animators = new List<Animator>();
        internal static readonly List<Camera> Cameras = new List<Camera>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> Invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        public static int Exceptions { get; internal set; }

        public static void RegisterScene(string name, Action build) => Scenes[name] = build;

        public static void Step()
        {
            Frame++;
            Touch = _nextTouch;
            _nextTouch = null;
            MousePosition = Touch ?? MousePosition;
            SceneManager.LoadPending();
            Compact(Objects);
            Compact(Behaviours);
            Compact(Colliders);
            Compact(Animators);
            Compact(Cameras);
            for (var i = 0; i < Behaviours.Count; i++)
            {
                var b = Behaviours[i];
                if (!b._started && !b._destroyed && b.isActiveAndEnabled)
                {
                    b._started = true;
                    Call(b.Magic.Start, b);
                }
            }
            // FixedUpdate runs exactly once per 1/60 s frame here. Unity runs it on its own fixed
            // timestep, zero or more times per rendered frame.
            Run(m => m.FixedUpdate);
            Collider2D.Contacts();
            Run(m => m.Update);
            var now = Time.time + 1e-4f;
            var due = Invokes.FindAll(i => i.time <= now);
            Invokes.RemoveAll(i => i.time <= now);
            foreach (var (owner, method, _) in due.Where(i => !i.owner._destroyed))
            {
                if (!Magic.Send(owner, method))
                {
                    Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                }
            }
            for (int i = 0, n = Coroutines.Count; i < n; i++)
            {
                var c = Coroutines[i];
                c._done |= c._owner._destroyed;
                if (!c._done && c.Ready)
                {
                    c.Resume();
                }
            }
            Coroutines.RemoveAll(c => c._done);
            DG.Tweening.TweenEngine.Update(Time.deltaTime);
            Animator.UpdateAll();
            Touch = null;
            Time.time = (float)(Frame * (double)Time.deltaTime);
        }

        public static void Wait(float seconds)
        {
            for (var n = (int)Math.Round(seconds / Time.deltaTime); n > 0; n--)
            {
                Step();
            }
        }

        public static void Tap(Vector2 worldPoint)
        {
            var camera = Camera.main ?? throw new InvalidOperationException("Tap: there is no main camera");
            _nextTouch = camera.WorldToScreenPoint(worldPoint);
        }

        // A pointer click on the named object: every enabled click handler on the first object up from it that has one.
        public static bool Click(string name)
        {
            var go = Objects.FirstOrDefault(o => !o._destroyed && o.name == name && o.activeInHierarchy);
            if (go == null)
            {
                return false;
            }
            var camera = Camera.main;
            var data = new PointerEventData(EventSystem.current)
            {
                position = camera == null ? Vector2.zero : (Vector2)camera.WorldToScreenPoint(go.transform.position)
            };
            for (var t = go.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject._components.OfType<IPointerClickHandler>().Where(h => !(h is Behaviour b) || b.enabled).ToArray();
                foreach (var handler in handlers)
                {
                    Try(() => handler.OnPointerClick(data));
                }
                if (handlers.Length > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public static void Reset()
        {
            foreach (var go in Objects.Where(o => o.transform._parent is null).ToArray())
            {
                go.Destroy();
            }
            Objects.Clear();
            Behaviours.Clear();
            Colliders.Clear();
            Animators.Clear();
            Cameras.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            SceneManager.Reset();
            DG.Tweening.TweenEngine.Clear();
            Touch = _nextTouch = null;
            Hold = 0;
            Exceptions = 0;
        }

        internal static void Register(Component c)
        {
            switch (c)
            {
                case MonoBehaviour b:
                    Behaviours.Add(b);
                    break;
                case Collider2D collider:
                    Colliders.Add(collider);
                    break;
                case Animator animator:
                    Animators.Add(animator);
                    break;
                case Camera camera:
                    Cameras.Add(camera);
                    break;
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            var now = go.activeInHierarchy;
            if (now && !was)
            {
                Activate(go);
            }
            else if (was && !now)
            {
                Deactivate(go);
            }
        }

        // Awake (once) and OnEnable of every behaviour under go; held back while a scene or a clone is being built.
        internal static void Activate(GameObject go)
        {
            if (Hold == 0)
            {
                Each(go, Wake);
            }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (Hold > 0 || b._destroyed || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!b._awoken)
            {
                b._awoken = true;
                Call(b.Magic.Awake, b);
            }
            if (b.enabled && !b._onEnabled && !b._destroyed && b.gameObject.activeInHierarchy)
            {
                b._onEnabled = true;
                Call(b.Magic.OnEnable, b);
            }
        }

        internal static void Deactivate(GameObject go) => Each(go, b =>
        {
            b.StopAllCoroutines();
            b._onEnabled = false;
        });

        // The behaviours of go, then those of its active children, depth first.
        private static void Each(GameObject go, Action<MonoBehaviour> action)
        {
            foreach (var b in go._components.OfType<MonoBehaviour>().ToArray())
            {
                action(b);
            }
            foreach (var child in go.transform._children.ToArray())
            {
                if (child.gameObject._activeSelf)
                {
                    Each(child.gameObject, action);
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b.enabled)
            {
                Wake(b);
            }
            else
            {
                b._onEnabled = false;
            }
        }

        internal static void Destroyed(MonoBehaviour b)
        {
            b.StopAllCoroutines();
            if (b._awoken)
            {
                Call(b.Magic.OnDestroy, b);
            }
        }

        internal static void Call(Action<object> method, MonoBehaviour b)
        {
            if (method != null)
            {
                Try(() => method(b));
            }
        }

        // Runs the game's code: an exception is logged (and counted) and the frame goes on.
        internal static void Try(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Run(Func<Magic, Action<object>> pick)
        {
            for (int i = 0, n = Behaviours.Count; i < n; i++)
            {
                var b = Behaviours[i];
                var method = pick(b.Magic);
                if (method != null && b._started && !b._destroyed && b.isActiveAndEnabled)
                {
                    Call(method, b);
                }
            }
        }

        private static void Compact<T>(List<T> list) where T : Object => list.RemoveAll(o => o._destroyed);
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message);

        public static void LogWarning(object message) => Write("Warning: " + message);

        public static void LogError(object message) => Write("Error: " + message);

        public static void LogException(Exception exception)
        {
            Host.Exceptions++;
            Write("Exception: " + exception);
        }

        /// <summary>
        /// Each line is prefixed with the game time. Unity does not add this to the message.
        /// </summary>
        private static void Write(object text) => Host.Out.WriteLine(FormattableString.Invariant($"[{Time.time,7:0.00}] {text}"));
    }

    public static class Input
    {
        /// <summary>
        /// Between taps the position stays where the last tap was.
        /// </summary>
        public static Vector3 mousePosition => Host.MousePosition;

        /// <summary>
        /// A tap reads as pressed only for the single frame it is fed, where Unity reports the
        /// button on every frame it is held. Buttons other than 0 are never pressed here.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && Host.Touch.HasValue;
    }
}
