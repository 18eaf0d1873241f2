// Stand-in for the Unity engine: objects, components, maths types, input, the screen and scenes, with
// only the members the mod and the host call, and a frame loop in place of Unity's player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public enum KeyCode { None = 0, Return = 13, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12 }

#pragma warning disable CS0660, CS0661
    public class Object
    {
        internal bool destroyed;

        public HideFlags hideFlags { get; set; }

        /// <summary>Immediate here; Unity waits for the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                GameObject.live.Remove(gameObject);
                gameObject.components.ToList().ForEach(Destroy);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                Frame.Call(component, "OnDestroy");
            }
        }

        public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);

        public static bool operator !=(Object a, Object b) => !(a == b);
    }
#pragma warning restore CS0660, CS0661

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name)
        {
            transform = new Transform { gameObject = this };
            components.Add(transform);
            live.Add(this);
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Awake runs at once, as Unity does for an active object.</summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            Frame.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { }

    public sealed class Transform : Component
    {
        public Vector3 position { get; set; }

        public Quaternion rotation { get; set; } = Quaternion.Euler(0, 0, 0);

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }

        public Transform parent { get; set; }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
    }

    public sealed class SkinnedMeshRenderer : Component { }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    /// <summary>Keeps its Euler angles, each in [0, 360) as Unity reports them; nothing here composes rotations.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles { get; private set; }

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(Wrap(x), Wrap(y), Wrap(z)) };

        private static float Wrap(float angle) => (angle % 360f + 360f) % 360f;
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public bool Contains(Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;

        public override string ToString() => $"{x},{y} {width}x{height}";
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color clear => new Color(0f, 0f, 0f, 0f);
    }

    public class Texture : Object { }

    public sealed class Texture2D : Texture
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            pixels = new Color[width * height];
        }

        public int width { get; }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

        /// <summary>Nothing to upload without a graphics card.</summary>
        public void Apply() { }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
    }

    /// <summary>The host sets what arrived in the current frame: one key, which goes down and up within it, and a left click.</summary>
    public static class Input
    {
        internal static KeyCode pressed;
        internal static bool clicked;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == pressed;

        public static bool GetKeyUp(KeyCode key) => GetKeyDown(key);

        public static bool GetMouseButtonDown(int button) => button == 0 && clicked;
    }

    public static class Screen
    {
        public static int width => 1920;

        public static int height => 1080;
    }

    public static class Physics
    {
        /// <summary>There is no physics scene to bring up to date.</summary>
        public static void SyncTransforms() { }
    }

    /// <summary>The player loop: each frame calls Update, then OnGUI, on every live MonoBehaviour, finding them by name as Unity does.</summary>
    internal static class Frame
    {
        internal static void Run()
        {
            Time.frameCount++;
            foreach (var message in new[] { "Update", "OnGUI" })
            {
                foreach (var component in GameObject.live.ToList().SelectMany(o => o.components.ToList()))
                {
                    if (component is MonoBehaviour && !component.destroyed)
                    {
                        Call(component, message);
                    }
                }
            }
        }

        internal static void Call(Component component, string message)
        {
            for (var type = component.GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    try
                    {
                        method.Invoke(component, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        // Unity logs an exception from a message and goes on with the next.
                        Console.WriteLine(e.InnerException);
                    }
                    return;
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        private static int active;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };

        /// <summary>Destroys every object not kept by DontDestroyOnLoad; the host then builds the new scene's objects.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            foreach (var gameObject in GameObject.live.ToList().Where(o => !o.kept))
            {
                Object.Destroy(gameObject);
            }
            active = sceneBuildIndex;
        }
    }
}
