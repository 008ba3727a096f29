// Stand-in for Unity's 2D physics (the Unity engine cannot be had here): box colliders with world bounds; after each
// FixedUpdate, two colliders that begin to overlap send OnTriggerEnter2D to the behaviours of each other's object.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        private static HashSet<long> _touching = new HashSet<long>();

        public abstract Bounds bounds { get; }

        public bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }

        // Sweep along x over the enabled colliders of active objects; pairs new since the last step are entered.
        internal static void Contacts()
        {
            var live = new List<(Collider2D collider, Vector3 min, Vector3 max)>();
            foreach (var c in Host.Colliders)
            {
                if (!c._destroyed && c.enabled && c.gameObject.activeInHierarchy)
                {
                    var b = c.bounds;
                    live.Add((c, b.min, b.max));
                }
            }
            live.Sort((x, y) => x.min.x.CompareTo(y.min.x));
            var touching = new HashSet<long>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (var i = 0; i < live.Count; i++)
            {
                var a = live[i];
                for (var j = i + 1; j < live.Count && live[j].min.x <= a.max.x; j++)
                {
                    var b = live[j];
                    // Unlike Unity, which sends OnTriggerEnter2D only when one collider is a
                    // trigger and one side has a Rigidbody2D, any two overlapping boxes on
                    // different objects count here.
                    if (a.collider.gameObject != b.collider.gameObject && b.min.y <= a.max.y && a.min.y <= b.max.y)
                    {
                        var key = a.collider._id < b.collider._id
                            ? (long)a.collider._id << 32 | (uint)b.collider._id
                            : (long)b.collider._id << 32 | (uint)a.collider._id;
                        touching.Add(key);
                        if (!_touching.Contains(key))
                        {
                            entered.Add((a.collider, b.collider));
                        }
                    }
                }
            }
            _touching = touching;
            foreach (var (a, b) in entered)
            {
                Enter(a, b);
                Enter(b, a);
            }
        }

        private static void Enter(Collider2D self, Collider2D other)
        {
            foreach (var b in self.gameObject._components.OfType<MonoBehaviour>().ToArray())
            {
                var method = b.Magic.OnTriggerEnter2D;
                if (method != null && !b._destroyed)
                {
                    Host.Try(() => method(b, other));
                }
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds => transform.Box(size);
    }

    /// <summary>
    /// Empty in this stub, unlike Unity's Rigidbody2D, which carries velocity, mass and body type;
    /// adding one changes nothing here.
    /// </summary>
    public sealed class Rigidbody2D : Component
    {
    }
}
