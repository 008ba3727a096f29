// Stand-in for Unity's UnityEngine.Transform and RectTransform (the Unity engine cannot be had here): the hierarchy with
// local and world position, rotation and scale; a RectTransform's anchoredPosition is its local x, y.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] private Vector3 _localPosition;
        [SerializeField] private Quaternion _localRotation = Quaternion.identity;
        [SerializeField] private Vector3 _localScale = Vector3.one;
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        /// <summary>
        /// Set-only in this stub, whereas Unity's localRotation can also be read.
        /// </summary>
        public Quaternion localRotation
        {
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 position
        {
            get => _parent is null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 lossyScale => _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public Vector3 up => rotation * Vector3.up;
        public int childCount => _children.Count;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public Transform GetChild(int index) => _children[index];

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(parent, _parent))
            {
                return;
            }
            var was = gameObject.activeInHierarchy;
            Vector3 position = this.position, scale = lossyScale;
            var rotation = this.rotation;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            if (worldPositionStays)
            {
                this.rotation = rotation;
                this.position = position;
                _localScale = parent == null ? scale : Divide(scale, parent.lossyScale);
            }
            Host.ActiveChanged(gameObject, was);
        }

        private Vector3 TransformPoint(Vector3 point)
        {
            var local = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent is null ? local : _parent.TransformPoint(local);
        }

        private Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = _parent is null ? point : _parent.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(_localRotation) * (local - _localPosition), _localScale);
        }

        // A box of that size centred on this transform, in world units.
        internal Bounds Box(Vector3 size)
        {
            var scale = lossyScale;
            return new Bounds(position, new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), size.z * Mathf.Abs(scale.z)));
        }

        private static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        // Puts a RectTransform in this Transform's place, keeping its parent, children and local values.
        internal void ToRect()
        {
            var rect = new RectTransform
            {
                _gameObject = _gameObject, _localPosition = _localPosition, _localRotation = _localRotation, _localScale = _localScale,
                _parent = _parent, _children = _children
            };
            if (_parent != null)
            {
                _parent._children[_parent._children.IndexOf(this)] = rect;
            }
            _children.ForEach(c => c._parent = rect);
            _gameObject._components[0] = rect;
            _gameObject.transform = rect;
            _destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Unity measures anchoredPosition from the anchor reference point, using the anchors and
        /// pivot; here it is just the local x and y. The anchors, offsets and pivot below are only
        /// stored in this stub and do no layout.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        [field: SerializeField] public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        [field: SerializeField] public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        [field: SerializeField] public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        [field: SerializeField] public Vector2 offsetMin { get; set; }
        [field: SerializeField] public Vector2 offsetMax { get; set; }
        [field: SerializeField] public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    }
}
