// Stand-in for DOTween's shortcut and settings extensions (DOTween cannot be had here): the DO… calls and
// tween options that the game's files make; a DO call's target is the object it was made on.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, endValue, () => target.position, v => target.position = v);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, endValue, () => target.localScale, v => target.localScale = v);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            To(target, duration, endValue, () => target.localScale.x, x =>
            {
                var s = target.localScale;
                s.x = x;
                target.localScale = s;
            });

        /// <summary>
        /// This stub ignores mode and blends the Euler angles value by value. DOTween uses the mode
        /// to choose the rotation path, for example taking the shortest way with Fast.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) =>
            To(target, duration, endValue, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v));

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            To(target, duration, endValue, () => target.anchoredPosition, v => target.anchoredPosition = v);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            To(target, duration, endValue, () => target.anchoredPosition.x, x =>
            {
                var p = target.anchoredPosition;
                p.x = x;
                target.anchoredPosition = p;
            });

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Fade(target, duration, endValue, () => target.color, c => target.color = c);

        public static Tweener DOFade(this MaskableGraphic target, float endValue, float duration) =>
            Fade(target, duration, endValue, () => target.color, c => target.color = c);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            To(target, duration, endValue, () => target.fillAmount, f => target.fillAmount = f);

        /// <summary>
        /// This stub returns nothing, while DOTween's DOKill returns the number of tweens it
        /// killed.
        /// </summary>
        public static void DOKill(this Component target, bool complete = false) =>
            TweenEngine.ForTarget(target, t =>
            {
                if (complete)
                {
                    t.Complete();
                }
                t.Killed = true;
            });

        /// <summary>
        /// DOPause and DOPlay here return nothing as well, unlike DOTween's, which return the
        /// number of tweens they affected.
        /// </summary>
        public static void DOPause(this Component target) => TweenEngine.ForTarget(target, t => t.Paused = true);

        public static void DOPlay(this Component target) => TweenEngine.ForTarget(target, t => t.Paused = false);

        private static Tweener To(object target, float duration, float endValue, Func<float> get, Action<float> set) =>
            new Tweener(target, duration, () =>
            {
                var from = get();
                return t => set(from + (endValue - from) * t);
            });

        private static Tweener To(object target, float duration, Vector3 endValue, Func<Vector3> get, Action<Vector3> set) =>
            new Tweener(target, duration, () =>
            {
                var from = get();
                return t => set(from + (endValue - from) * t);
            });

        private static Tweener Fade(object target, float duration, float endValue, Func<Color> get, Action<Color> set) =>
            To(target, duration, endValue, () => get().a, a =>
            {
                var c = get();
                c.a = a;
                set(c);
            });
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween => With(t, x => x.OnCompleteCallback = action);

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween => With(t, x => x.OnUpdateCallback = action);

        public static T SetEase<T>(this T t, Ease ease) where T : Tween => With(t, x => (x.Ease, x.Curve) = (ease, null));

        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween => With(t, x => x.Curve = curve);

        public static T SetDelay<T>(this T t, float delay) where T : Tween => With(t, x => x.Delay = delay);

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween =>
            With(t, x => (x.Loops, x.LoopType) = (loops, loopType));

        public static T Pause<T>(this T t) where T : Tween => With(t, x => x.Paused = true);

        public static T Play<T>(this T t) where T : Tween => With(t, x => x.Paused = false);

        private static T With<T>(T t, Action<T> set) where T : Tween
        {
            if (t != null)
            {
                set(t);
            }
            return t;
        }
    }
}
