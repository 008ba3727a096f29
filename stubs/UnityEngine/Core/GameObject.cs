// Stand-in for Unity's UnityEngine.GameObject, Component and Behaviour (the Unity engine cannot be had here): objects with
// their components, tags and active state; activation wakes behaviours (Awake, OnEnable), deactivation sends OnDisable.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true, _keep;

        public GameObject(string name)
        {
            _name = name;
            transform = new Transform { _gameObject = this };
            _components.Add(transform);
            Host.Objects.Add(this);
        }

        public Transform transform { get; internal set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform._parent is null || transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value != _activeSelf)
            {
                var was = activeInHierarchy;
                _activeSelf = value;
                Host.ActiveChanged(this, was);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// A tag that is not defined gives null here, and an empty array from
        /// FindGameObjectsWithTag. Unity throws an exception in both cases.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.Objects.Where(go => !go._destroyed && go.tag == tag && go.activeInHierarchy).ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // UI components (and RectTransform itself) turn the object's Transform into a RectTransform.
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || typeof(MaskableGraphic).IsAssignableFrom(type) || type == typeof(Button))
            {
                if (!(transform is RectTransform))
                {
                    transform.ToRect();
                }
                if (type == typeof(RectTransform))
                {
                    return transform;
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            _components.Add(component);
            Host.Register(component);
            if (component is MonoBehaviour b && activeInHierarchy)
            {
                Host.Wake(b);
            }
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                Collect(found, includeInactive);
            }
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            found.AddRange(_components.OfType<T>());
            foreach (var child in transform._children)
            {
                if (includeInactive || child.gameObject._activeSelf)
                {
                    child.gameObject.Collect(found, includeInactive);
                }
            }
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                b.enabled = false;
                Host.Destroyed(b);
            }
            c._destroyed = true;
            _components.Remove(c);
        }

        internal void Destroy()
        {
            if (_destroyed)
            {
                return;
            }
            if (activeInHierarchy)
            {
                Host.Deactivate(this);
            }
            Kill();
            transform._parent?._children.Remove(transform);
        }

        private void Kill()
        {
            foreach (var b in _components.OfType<MonoBehaviour>().ToArray())
            {
                Host.Destroyed(b);
            }
            foreach (var child in transform._children.ToArray())
            {
                child.gameObject.Kill();
            }
            _destroyed = true;
            _components.ForEach(c => c._destroyed = true);
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;

        public string tag
        {
            // Only a setter exists here. Unity's Component.tag can also be read.
            set => _gameObject.tag = value;
        }

        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (value != _enabled)
                {
                    _enabled = value;
                    if (this is MonoBehaviour b)
                    {
                        Host.EnabledChanged(b);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && _gameObject.activeInHierarchy;
    }
}
