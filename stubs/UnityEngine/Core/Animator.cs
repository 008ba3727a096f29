// Stand-in for Unity's UnityEngine.Animator (the Unity engine cannot be had here): the host gives it an AnimatorController
// of states (clip length, looping, the bool parameter that enters it, events); while enabled the state's clip time
// advances by deltaTime * speed and each event passed is sent by method name to the behaviours on the animator's object.
// Float parameters and layer weights change nothing here (no blending).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        [SerializeField] private AnimatorController _controller;
        private AnimationClip _state;
        private float _time;
        private int _entries;

        public float speed { get; set; } = 1;

        public AnimatorController runtimeAnimatorController
        {
            // Only a setter exists here. Unity's property can also be read.
            set
            {
                _controller = value;
                _state = null;
            }
        }

        public AnimatorControllerParameter[] parameters => _controller?._parameters ?? new AnimatorControllerParameter[0];

        private AnimationClip State => _state ??= _controller?._states.FirstOrDefault();

        public void SetBool(string name, bool value)
        {
            // Setting a bool only jumps to the state that names it, and setting it false never
            // leaves that state. Unity's controller instead evaluates its own transitions on the
            // new value.
            var state = value ? _controller?._states.Find(s => s._boolParam == name) : null;
            if (state != null && state != State)
            {
                Enter(state, 0);
            }
        }

        public void SetFloat(string name, float value)
        {
        }

        public int GetLayerIndex(string layerName) => _controller?._layers.IndexOf(layerName) ?? -1;

        public void SetLayerWeight(int layerIndex, float weight)
        {
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var state = _controller?._states.Find(s => s.name == stateName);
            if (state == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName + " on " + name);
            }
            else if (state != State || !float.IsNegativeInfinity(normalizedTime))
            {
                Enter(state, float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime);
            }
        }

        /// <summary>
        /// There is no blending. The state switches at once and normalizedTransitionDuration is
        /// ignored, where Unity fades between the two states over that time.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(stateName, layer, normalizedTime);

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            layerIndex == 0 && State != null ? new[] { new AnimatorClipInfo(State) } : new AnimatorClipInfo[0];

        internal static void UpdateAll()
        {
            for (int i = 0, n = Host.Animators.Count; i < n; i++)
            {
                var animator = Host.Animators[i];
                if (!animator._destroyed && animator.isActiveAndEnabled)
                {
                    animator.Advance(Time.deltaTime * animator.speed);
                }
            }
        }

        private void Enter(AnimationClip state, float normalizedTime)
        {
            _state = state;
            _time = normalizedTime * state._length;
            _entries++;
        }

        // Sends the events in [from, to) of the clip time, each loop again for looping clips, until a new state is entered.
        private void Advance(float deltaTime)
        {
            var state = State;
            if (state == null || deltaTime <= 0)
            {
                return;
            }
            float from = _time, to = _time += deltaTime, length = state._length;
            var entries = _entries;
            var loops = state._loop && length > 0;
            foreach (var (time, method) in state._events)
            {
                for (var at = time * length + (loops ? Math.Max(0, (float)Math.Ceiling((from - time * length) / length)) * length : 0);
                    at < to; at += length)
                {
                    if (at >= from)
                    {
                        Fire(method);
                        if (_entries != entries || _destroyed)
                        {
                            return;
                        }
                    }
                    if (!loops)
                    {
                        break;
                    }
                }
            }
        }

        private void Fire(string method)
        {
            var received = false;
            foreach (var b in gameObject._components.OfType<MonoBehaviour>().ToArray())
            {
                received |= Magic.Send(b, method);
            }
            if (!received)
            {
                Debug.LogError("AnimationEvent '" + method + "' on animator '" + name + "' has no receiver!");
            }
        }
    }

    // Host type (Unity's is made in the editor): State(...) adds a state, the first one being the default; chainable.
    public sealed class AnimatorController : Object
    {
        internal readonly List<AnimationClip> _states = new List<AnimationClip>();
        internal readonly List<string> _layers = new List<string> { "Base Layer" };
        internal AnimatorControllerParameter[] _parameters = new AnimatorControllerParameter[0];

        public AnimatorController State(string name, float length, bool loop, string boolParam = null, params (float time, string method)[] events)
        {
            _states.Add(new AnimationClip
            {
                name = name, _length = length, _loop = loop, _boolParam = boolParam, _events = events.OrderBy(e => e.time).ToArray()
            });
            return boolParam == null || _parameters.Any(p => p.name == boolParam) ? this : Float(boolParam);
        }

        public AnimatorController Float(string name)
        {
            _parameters = _parameters.Append(new AnimatorControllerParameter { name = name }).ToArray();
            return this;
        }

        public AnimatorController Layer(string name)
        {
            _layers.Add(name);
            return this;
        }
    }

    public class AnimatorControllerParameter
    {
        /// <summary>
        /// Unlike Unity's parameter, this one carries only a name, with no type or default. Bool
        /// parameters are listed the same way as floats.
        /// </summary>
        public string name { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip) => this.clip = clip;

        public AnimationClip clip { get; }
    }

    public sealed class AnimationClip : Object
    {
        internal float _length;
        internal bool _loop;
        internal string _boolParam;
        internal (float time, string method)[] _events;
    }
}
