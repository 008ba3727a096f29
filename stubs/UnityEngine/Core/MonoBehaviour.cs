// Stand-in for Unity's UnityEngine.MonoBehaviour and its coroutines (the Unity engine cannot be had here): magic methods
// found by name through the class chain (any visibility), coroutines, Invoke; WWW fetches its URL on a background task.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _onEnabled, _started;
        private Magic _magic;

        internal Magic Magic => _magic ??= Magic.Of(GetType());

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            coroutine.Resume();
            Host.Coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine._done = true;

        public void StopAllCoroutines() => Host.Coroutines.ForEach(c => c._done |= c._owner == (object)this);

        public void Invoke(string methodName, float time) => Host.Invokes.Add((this, methodName, Time.time + time));

        public void CancelInvoke() => Host.Invokes.RemoveAll(i => i.owner == (object)this);

        public static void print(object message) => Debug.Log(message);
    }

    // The magic methods of one behaviour class, bound once.
    internal sealed class Magic
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, Magic> _byType = new Dictionary<Type, Magic>();
        private static readonly Dictionary<(Type, string), MethodInfo> _byName = new Dictionary<(Type, string), MethodInfo>();
        /// <summary>
        /// Only these seven messages are bound here; Unity also calls others, such as LateUpdate
        /// and OnDisable.
        /// </summary>
        internal Action<object> Awake, OnEnable, Start, Update, FixedUpdate, OnDestroy;
        internal Action<object, Collider2D> OnTriggerEnter2D;

        internal static Magic Of(Type type)
        {
            Action<object> Method(string name) => (Action<object>)Bind(type, name);
            if (!_byType.TryGetValue(type, out var magic))
            {
                _byType[type] = magic = new Magic
                {
                    Awake = Method("Awake"), OnEnable = Method("OnEnable"), Start = Method("Start"), Update = Method("Update"),
                    FixedUpdate = Method("FixedUpdate"), OnDestroy = Method("OnDestroy"),
                    OnTriggerEnter2D = (Action<object, Collider2D>)Bind(type, "OnTriggerEnter2D", typeof(Collider2D))
                };
            }
            return magic;
        }

        // The most derived declaration; calling it virtually reaches any override.
        private static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var method = t.GetMethod(name, Flags, null, parameters, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        private static Delegate Bind(Type type, string name, params Type[] parameters)
        {
            var method = Find(type, name, parameters);
            if (method == null)
            {
                return null;
            }
            var self = Expression.Parameter(typeof(object));
            var args = parameters.Select(Expression.Parameter).ToArray();
            var call = Expression.Call(Expression.Convert(self, type), method, args);
            return Expression.Lambda(Expression.GetActionType(parameters.Prepend(typeof(object)).ToArray()), call, args.Prepend(self)).Compile();
        }

        // Calls a parameterless method by name, as SendMessage, Invoke and animation events do; false when there is none.
        internal static bool Send(MonoBehaviour target, string name)
        {
            var key = (target.GetType(), name);
            if (!_byName.TryGetValue(key, out var method))
            {
                _byName[key] = method = Find(target.GetType(), name);
            }
            if (method == null)
            {
                return false;
            }
            Host.Try(() => method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null));
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds) => _seconds = seconds;
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour _owner;
        private readonly IEnumerator _routine;
        internal bool _done;
        private object _wait;
        private long _frame;
        private float _until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }

        // What it yielded is over, and never in the frame it yielded.
        internal bool Ready => Host.Frame > _frame && _wait switch
        {
            WaitForSeconds _ => Time.time >= _until - 1e-4f,
            Coroutine c => c._done,
            WWW www => www.isDone,
            _ => true
        };

        internal void Resume()
        {
            try
            {
                if (!_routine.MoveNext())
                {
                    _done = true;
                    foreach (var waiting in Host.Coroutines.Where(c => !c._done && c._wait == this && c.Ready).ToArray())
                    {
                        waiting.Resume();
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                _done = true;
                Debug.LogException(e);
                return;
            }
            _wait = _routine.Current;
            _frame = Host.Frame;
            _until = Time.time + ((_wait as WaitForSeconds)?._seconds ?? 0);
        }
    }

    public sealed class WWW : IDisposable
    {
        /// <summary>
        /// In this stub a request times out after 10 seconds and then sets error; Unity's WWW sets
        /// no such limit.
        /// </summary>
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private volatile bool _isDone;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    text = url.StartsWith("file:") ? File.ReadAllText(new Uri(url).LocalPath) : await _http.GetStringAsync(url);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                _isDone = true;
            });
        }

        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone => _isDone;

        /// <summary>
        /// Dispose does nothing in this stub, so a fetch that is still running carries on; Unity's
        /// WWW aborts a pending download when it is disposed.
        /// </summary>
        public void Dispose() { }
    }
}
