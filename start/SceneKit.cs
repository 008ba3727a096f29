using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start
{
    // What Unity's scene loader does from a scene file, done in code for the scene builders: objects, components
    // with their serialised fields set by reflection (most game classes are internal), prefabs under an inactive
    // root, UI on a canvas of 1920x1080 pixels scaled 0.01 (100 pixels = 1 world unit), placeholder sprites.
    public static class SceneKit
    {
        private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private static readonly Assembly Game = typeof(Assets._Scripts.Save).Assembly;
        private static Transform _prefabs;

        // A game class by name under Assets._Scripts ("Game.Player", "Menu.MapElement") or by full name.
        public static Type Type(string name)
        {
            return Game.GetType("Assets._Scripts." + name) ?? Game.GetType(name) ?? throw new ArgumentException("no game class " + name);
        }

        public static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y);
            return go;
        }

        // The inactive root that holds this scene's prefabs (made again after a scene load destroyed it).
        public static Transform Prefabs
        {
            get
            {
                if (_prefabs == null)
                {
                    _prefabs = new GameObject("Prefabs").transform;
                    _prefabs.gameObject.SetActive(false);
                }
                return _prefabs;
            }
        }

        public static Component Add(GameObject go, string type, params (string, object)[] fields)
        {
            return Set(go.AddComponent(Type(type)), fields);
        }

        // Sets fields (any visibility, most derived class first) as the scene file holds them; arrays and lists
        // are converted to the field's element type, ints to enums.
        public static T Set<T>(T target, params (string name, object value)[] fields)
        {
            foreach (var (name, value) in fields)
            {
                var field = Field(target.GetType(), name) ?? throw new ArgumentException(target.GetType().Name + " has no field " + name);
                field.SetValue(target, Convert(value, field.FieldType));
            }
            return target;
        }

        // A field or property (static ones when target is a Type).
        public static object Get(object target, string name)
        {
            var type = target as Type ?? target.GetType();
            var self = target is Type ? null : target;
            var field = Field(type, name);
            if (field != null)
                return field.GetValue(self);
            var property = type.GetProperty(name, All) ?? throw new ArgumentException(type.Name + " has no member " + name);
            return property.GetValue(self);
        }

        // A handler calling the game's method by name, as a button's persistent listener does.
        public static UnityAction Call(object target, string method, params object[] args)
        {
            var info = target.GetType().GetMethods(All).First(m => m.Name == method && m.GetParameters().Length == args.Length);
            return () =>
            {
                try
                {
                    info.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            };
        }

        public static SpriteRenderer Sprite(GameObject go, float width, float height, int order = 0)
        {
            var renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = UnityEngine.Sprite.Create(width, height);
            renderer.sortingOrder = order;
            return renderer;
        }

        public static Animator Animate(GameObject go, AnimatorController controller)
        {
            var animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            return animator;
        }

        public static ParticleSystem Particles(string name, Transform parent, float x = 0, float y = 0)
        {
            return Make(name, parent, x, y).AddComponent<ParticleSystem>();
        }

        public static BoxCollider2D Box(GameObject go, float width, float height)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            return box;
        }

        public static readonly AnimationCurve Curve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));

        // The main camera, orthographic, looking at the centre of the map.
        public static GameObject MainCamera()
        {
            var camera = Make("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            var cam = camera.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 5.4f;
            return camera;
        }

        // The scene's canvas: its UI is laid out in pixels, 1920x1080 around the centre of the screen.
        public static Transform Canvas()
        {
            var canvas = Make("Canvas").AddComponent<RectTransform>();
            canvas.sizeDelta = new Vector2(1920, 1080);
            canvas.localScale = new Vector3(0.01f, 0.01f, 1);
            return canvas;
        }

        public static RectTransform Ui(string name, Transform parent, float x, float y, float width = 100, float height = 100)
        {
            var rect = Make(name, parent, x, y).AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        public static Image Image(string name, Transform parent, float x, float y, float width = 100, float height = 100, bool enabled = true)
        {
            var image = Ui(name, parent, x, y, width, height).gameObject.AddComponent<Image>();
            image.sprite = UnityEngine.Sprite.Create(width / 100, height / 100);
            image.enabled = enabled;
            return image;
        }

        public static Text Text(string name, Transform parent, float x, float y, string text = "", float width = 300, float height = 60)
        {
            var label = Ui(name, parent, x, y, width, height).gameObject.AddComponent<Text>();
            label.text = text;
            return label;
        }

        public static Button Button(string name, Transform parent, float x, float y, float width, float height, params UnityAction[] onClick)
        {
            var button = Image(name, parent, x, y, width, height).gameObject.AddComponent<Button>();
            foreach (var action in onClick)
                button.onClick.AddListener(action);
            return button;
        }

        private static FieldInfo Field(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var field = type.GetField(name, All | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field;
            }
            return null;
        }

        private static object Convert(object value, Type type)
        {
            if (type.IsEnum && value is int)
                return Enum.ToObject(type, value);
            if (value == null || type.IsInstanceOfType(value) || !(value is IEnumerable items) || value is string)
                return value;
            var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            var list = items.Cast<object>().ToArray();
            var array = Array.CreateInstance(element, list.Length);
            Array.Copy(list, array, list.Length);
            return type.IsArray ? array : Activator.CreateInstance(type, array);
        }
    }
}
