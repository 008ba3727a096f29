/*
 * Small shared helpers: delayed calls, a 2D facing angle, hex-to-Color parsing, list difference
 * and random pick. Both Invoke overloads go through StartDelayed, which creates one hidden runner
 * object on first use, keeps it across scene loads, and starts a Delayed coroutine on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Assets._Scripts.All
{
    public static class Feature
    {
        /// <summary>
        /// Unity's bool test also treats a destroyed runner as missing, so StartDelayed makes a new
        /// one.
        /// </summary>
        private static Runner _runner;

        private class Runner : MonoBehaviour
        {
        }

        public static void Invoke(this float seconds, Action action)
        {
            StartDelayed(new WaitForSeconds(seconds), action);
        }

        public static void Invoke(object sender, Action action)
        {
            // A null wait makes the action run one frame later.
            StartDelayed(null, action);
        }

        private static void StartDelayed(object wait, Action action)
        {
            if (!_runner)
            {
                var holder = new GameObject("FeatureRunner");
                Object.DontDestroyOnLoad(holder);
                _runner = holder.AddComponent<Runner>();
            }
            _runner.StartCoroutine(Delayed(wait, action));
        }

        private static IEnumerator Delayed(object wait, Action action)
        {
            yield return wait;
            action();
        }

        public static float Angle2D(this Vector3 from, Vector2 to)
        {
            var direction = to - (Vector2)from;
            // Degrees counterclockwise from up: a target straight above gives 0, one to the left
            // gives Atan2(1, 0) = 90.
            return Mathf.Atan2(-direction.x, direction.y) * Mathf.Rad2Deg;
        }

        public static Color HexToColor(string hex)
        {
            // "#FF8000" parses to 0xFF8000, giving r 1, g 128/255, b 0; alpha is 1.
            var rgb = Convert.ToInt32(hex.TrimStart('#'), 16);
            return new Color((rgb >> 16 & 255) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f);
        }

        public static List<T> Distinct<T>(this List<T> all, List<T> inUse)
        {
            return all.Where(item => !inUse.Contains(item)).ToList();
        }

        public static T Some<T>(this IList<T> all)
        {
            // An empty list gives default(T); the int Range excludes its upper bound, so the index
            // is 0 to Count-1.
            return all.Count == 0 ? default(T) : all[Random.Range(0, all.Count)];
        }
    }
}
