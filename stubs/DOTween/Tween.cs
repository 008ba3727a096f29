// Stand-in for DOTween's tweens (DOTween cannot be had here): real tweens with delay, ease, loops and callbacks,
// driven by the stand-in engine's frame loop through TweenEngine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only four eases exist here, and OutBack's overshoot is fixed at 1.70158. DOTween has many
    /// more eases and lets the overshoot be set per tween.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutCubic, OutBack }

    /// <summary>
    /// LoopType lacks DOTween's Incremental, so loops here only restart or go back and forth.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// Only FastBeyond360 is defined here. DOTween also has Fast, WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { FastBeyond360 }

    public abstract class Tween
    {
        internal object Target;
        internal float Delay, Duration;
        internal int Loops = 1;
        internal LoopType LoopType;
        internal Ease Ease = Ease.OutQuad;
        internal AnimationCurve Curve;
        internal TweenCallback OnCompleteCallback, OnUpdateCallback;
        internal bool Paused, Killed, Nested;
        private float _elapsed;
        private bool _started;

        internal Tween()
        {
            TweenEngine.Add(this);
        }

        internal virtual bool TargetDestroyed => Target is UnityEngine.Object o && o == null;

        internal void Advance(float deltaTime)
        {
            _elapsed += deltaTime;
            var time = _elapsed - Delay;
            if (time < 0)
            {
                return;
            }
            Start();
            if (Duration <= 0 || Loops >= 0 && time >= Duration * Loops - 1e-5f)
            {
                Complete();
                return;
            }
            Goto(time);
            Host.Try(() => OnUpdateCallback?.Invoke());
        }

        internal void Complete()
        {
            if (Killed)
            {
                return;
            }
            Start();
            Finish();
            Killed = true;
            Host.Try(() => OnUpdateCallback?.Invoke());
            Host.Try(() => OnCompleteCallback?.Invoke());
        }

        private void Start()
        {
            if (!_started)
            {
                _started = true;
                Begin();
            }
        }

        protected abstract void Begin();
        protected abstract void Goto(float time);
        protected abstract void Finish();
    }

    public class Tweener : Tween
    {
        private readonly Func<Action<float>> _begin;
        private Action<float> _set;

        internal Tweener(object target, float duration, Func<Action<float>> begin)
        {
            Target = target;
            Duration = duration;
            _begin = begin;
        }

        protected override void Begin() => _set = _begin();

        protected override void Goto(float time)
        {
            var loop = (int)(time / Duration);
            var t = time / Duration - loop;
            _set(Eased(LoopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - t : t));
        }

        protected override void Finish() => _set(Eased(LoopType == LoopType.Yoyo && Loops > 0 && Loops % 2 == 0 ? 0 : 1));

        private float Eased(float t) => Curve != null ? Curve.Evaluate(t) : Ease switch
        {
            Ease.Linear => t,
            Ease.OutQuad => t * (2 - t),
            Ease.OutCubic => 1 + (t - 1) * (t - 1) * (t - 1),
            _ => 1 + (t - 1) * (t - 1) * (2.70158f * (t - 1) + 1.70158f),
        };
    }

    public class Sequence : Tween
    {
        private readonly List<(Tween tween, float start)> _parts = new List<(Tween, float)>();
        private float _lastStart, _time;

        internal override bool TargetDestroyed => _parts.Exists(p => p.tween.TargetDestroyed);

        /// <summary>
        /// Tweens enter a sequence here only through Append and Join. DOTween's Insert, Prepend,
        /// AppendInterval and AppendCallback do not exist.
        /// </summary>
        public Sequence Append(Tween tween) => Add(tween, Duration);

        public Sequence Join(Tween tween) => Add(tween, _lastStart);

        private Sequence Add(Tween tween, float start)
        {
            tween.Nested = true;
            _parts.Add((tween, start));
            _lastStart = start;
            Duration = Math.Max(Duration, start + tween.Delay + tween.Duration * Math.Max(tween.Loops, 1));
            return this;
        }

        protected override void Begin()
        {
        }

        protected override void Goto(float time)
        {
            foreach (var (tween, start) in _parts)
            {
                if (!tween.Killed && time > start)
                {
                    tween.Advance(time - Math.Max(_time, start));
                }
            }
            _time = time;
        }

        protected override void Finish() => _parts.ForEach(p => p.tween.Complete());
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    internal static class TweenEngine
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        internal static void Add(Tween tween) => _tweens.Add(tween);

        internal static void Update(float deltaTime)
        {
            foreach (var tween in _tweens.ToArray())
            {
                if (tween.Killed || tween.Nested)
                {
                    continue;
                }
                if (tween.TargetDestroyed)
                {
                    tween.Killed = true;
                    continue;
                }
                try
                {
                    if (!tween.Paused)
                    {
                        tween.Advance(deltaTime);
                    }
                }
                catch (Exception e)
                {
                    tween.Killed = true;
                    Debug.LogException(e);
                }
            }
            _tweens.RemoveAll(t => t.Killed || t.Nested);
        }

        internal static void Clear() => _tweens.Clear();

        internal static void ForTarget(object target, Action<Tween> action)
        {
            foreach (var tween in _tweens.ToArray())
            {
                if (!tween.Killed && !tween.Nested && ReferenceEquals(tween.Target, target))
                {
                    action(tween);
                }
            }
        }
    }
}
