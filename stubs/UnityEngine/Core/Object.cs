// Stand-in for Unity's UnityEngine.Object (the Unity engine cannot be had here): names, Unity's "destroyed == null",
// Instantiate (a deep clone of a hierarchy and its serialised fields), Destroy, DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        private static int _lastId;
        private static readonly Dictionary<Type, FieldInfo[]> _serialised = new Dictionary<Type, FieldInfo[]>();
        internal readonly int _id = ++_lastId;
        internal bool _destroyed;
        internal string _name;

        public string name
        {
            get => this is Component c ? c.gameObject._name : _name;
            set
            {
                if (this is Component c)
                {
                    c.gameObject._name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => _id;

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        /// <summary>
        /// Destruction happens at once here, where Unity defers it to the end of the current frame.
        /// Destroying a Transform is silently ignored, while Unity logs an error. Any Object that
        /// is neither a GameObject nor a component is left untouched.
        /// </summary>
        public static void Destroy(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    go.Destroy();
                    break;
                case Component c when !(c is Transform):
                    c.gameObject.RemoveComponent(c);
                    break;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // The object is marked whatever its parent. Unity keeps only root objects and warns
            // for the others.
            var go = target as GameObject ?? ((Component)target).gameObject;
            go._keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// Only components of active objects are searched, so asking for GameObject or a
        /// non-component type finds nothing here, unlike Unity.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.Objects.Where(go => !go._destroyed && go.activeInHierarchy).SelectMany(go => go._components).OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, false, (position, rotation));

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            Clone(original, parent, worldPositionStays, null);

        // Copies the whole hierarchy with Awake/OnEnable held back, then places the clone and wakes it.
        private static T Clone<T>(T original, Transform parent, bool worldPositionStays, (Vector3 position, Quaternion rotation)? place)
            where T : Object
        {
            // Only GameObjects and components can be cloned here. Unity also clones other objects,
            // such as ScriptableObjects.
            var source = original as GameObject ?? (original as Component)?.gameObject
                ?? throw new ArgumentException("Instantiate: cannot clone a " + original.GetType().Name);
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            Host.Hold++;
            try
            {
                copy = CopyTree(source, map);
                foreach (var pair in map.Where(p => p.Key is Component).ToArray())
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
                copy.name = source.name + "(Clone)";
                var t = copy.transform;
                if (parent != null && !worldPositionStays)
                {
                    t.SetParent(parent, false);
                }
                else
                {
                    t.rotation = place?.rotation ?? source.transform.rotation;
                    t.position = place?.position ?? source.transform.position;
                    t.SetParent(parent);
                }
            }
            finally
            {
                Host.Hold--;
            }
            if (copy.activeInHierarchy)
            {
                Host.Activate(copy);
            }
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, _activeSelf = source._activeSelf };
            map[source] = go;
            foreach (var c in source._components)
            {
                map[c] = c is Transform && !(c is RectTransform) ? go.transform : go.AddComponent(c.GetType());
            }
            foreach (var child in source.transform._children)
            {
                var t = CopyTree(child.gameObject, map).transform;
                t._parent = go.transform;
                go.transform._children.Add(t);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var field in SerialisedFields(from.GetType()))
            {
                field.SetValue(to, CopyValue(field.GetValue(from), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                case AnimationCurve _:
                    return value;
                case Button.ButtonClickedEvent e:
                    return e.Copy();
                case Array array:
                    var items = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                    {
                        items.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return items;
                case IList list:
                    var copy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                    {
                        copy.Add(CopyValue(item, map));
                    }
                    return copy;
            }
            if (value.GetType().IsValueType)
            {
                return value;
            }
            var instance = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, instance, map);
            return instance;
        }

        // Unity's rule: instance fields, public or [SerializeField], not [NonSerialized], of a type Unity serialises.
        private static FieldInfo[] SerialisedFields(Type type)
        {
            if (!_serialised.TryGetValue(type, out var fields))
            {
                var all = new List<FieldInfo>();
                for (var t = type; t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    all.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                            && Serialisable(f.FieldType)));
                }
                _serialised[type] = fields = all.ToArray();
            }
            return fields;
        }

        private static bool Serialisable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(AnimationCurve) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return Serialisable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serialisable(t.GetGenericArguments()[0]);
            }
            return t.Namespace?.StartsWith("System") != true && !t.IsAbstract
                && (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false));
        }
    }
}
