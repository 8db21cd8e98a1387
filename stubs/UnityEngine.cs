// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Events), which is not on these machines:
// the members the game's scripts call, doing the host's part plainly. Objects in a hierarchy get their messages
// (Awake, OnEnable, Start, Update) by reflection; the host runs frames with Engine.Step and drops a scene with
// Engine.LoadScene. The renderer writes blank images, the speaker writes a line a sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>The player loop, called by the program that does Unity's part.</summary>
    public static class Engine
    {
        internal class Routine { public MonoBehaviour owner; public IEnumerator body; public float until; public int frame; }
        internal class Invocation { public MonoBehaviour owner; public string method; public float next, rate; }
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static int frame;

        /// <summary>Drops every object, coroutine and invoke, as loading a new scene does.</summary>
        public static void LoadScene()
        {
            // Objects are only dropped from the list. Unlike Unity, no OnDisable or OnDestroy
            // reaches their scripts.
            GameObject.all.Clear();
            routines.Clear();
            invokes.Clear();
        }

        /// <summary>One frame: Start where due, Update, then the coroutines and invokes that are due.</summary>
        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.NextFrame();
            var live = GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (var b in live.Where(b => !b.started).ToList())
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in live.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList()) Send(b, "Update");
            foreach (var r in routines.ToList())
                if (routines.Contains(r) && r.frame < frame && Time.time >= r.until) Resume(r);
            foreach (var i in invokes.ToList())
                if (invokes.Contains(i) && Time.time >= i.next)
                {
                    i.next += i.rate;
                    Send(i.owner, i.method);
                }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Console.WriteLine($"Coroutine couldn't be started: '{owner.gameObject.name}' is inactive");
                return;
            }
            var r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Resume(r);
        }

        static void Resume(Routine r)
        {
            if (!r.body.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            r.frame = frame;
            r.until = Time.time + (r.body.Current is WaitForSeconds wait ? wait.seconds : 0);
        }

        internal static void Enable(MonoBehaviour b)
        {
            if (!b.awake)
            {
                b.awake = true;
                Send(b, "Awake");
            }
            if (b.enabled) Send(b, "OnEnable");
        }

        static void Send(MonoBehaviour target, string message)
        {
            for (var type = target.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try { method.Invoke(target, null); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                return;
            }
        }
    }

    public sealed class GameObject
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string name;
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws for a tag not defined in the
        /// project.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            all.Add(this);
            transform = (Transform)AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (var type in components.Where(t => t != typeof(RectTransform))) AddComponent(type);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => all.Contains(this);

        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && activeInHierarchy) Engine.Enable(b);
            return c;
        }

        public void SetActive(bool value)
        {
            // Unlike Unity, deactivating an object sends no OnDisable to the scripts below it.
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) Activate();
            // Deactivating an object stops the coroutines of every script below it.
            if (was && !activeInHierarchy) Engine.routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
        }

        void Activate()
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) Engine.Enable(b);
            foreach (var child in transform.children.ToList())
                if (child.gameObject.activeSelf) child.gameObject.Activate();
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Renderer renderer => GetComponent<Renderer>();
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here. Turning it off or on sends no OnDisable or OnEnable, unlike Unity's
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, next = Time.time + time, rate = repeatRate });

        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// These are fields here, so one axis can be set in place, as the DOTween move setters do.
        /// In Unity they are properties that return copies.
        /// </summary>
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }
        /// <summary>
        /// World position is the sum of local positions here, ignoring the parent scale and
        /// rotation that Unity applies.
        /// </summary>
        public Vector3 position => parent == null ? localPosition : parent.position + localPosition;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (worldPositionStays) localPosition = position - (parent == null ? Vector3.zero : parent.position);
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the screen point is treated as a world point, always
            // returning true. Unity projects through the camera and returns false when the plane
            // is missed.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    /// <summary>The pointer: the host moves it and holds or releases its button.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static bool buttonHeld;
        static bool wasHeld, down, up;

        internal static void NextFrame()
        {
            down = buttonHeld && !wasHeld;
            up = !buttonHeld && wasHeld;
            wasHeld = buttonHeld;
        }

        /// <summary>
        /// Only button 0 exists here; other buttons never report down or up, whereas Unity reports
        /// them.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.all.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault();

        // A screen point is a world point in x and y; the ray looks down +z.
        public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, position.y, transform.position.z), new Vector3(0, 0, 1));
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public class Collider : Behaviour { }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled box on an active object whose x and y span holds the ray's.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            // The ray's z and direction are unused, and box size is not scaled by the transform,
            // unlike Unity's physics.
            hitInfo = new RaycastHit
            {
                collider = GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<BoxCollider>()
                    .Where(c => c.enabled && Math.Abs(ray.origin.x - c.transform.position.x) <= c.size.x / 2 && Math.Abs(ray.origin.y - c.transform.position.y) <= c.size.y / 2)
                    .OrderBy(c => c.transform.position.z).FirstOrDefault()
            };
            return hitInfo.collider != null;
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class Sprite
    {
        public string name;
    }

    public class AudioClip
    {
        public string name;
    }

    public class AudioSource : Behaviour
    {
        // The speaker's stand-in: each sound is one line.
        public void PlayOneShot(AudioClip clip, float volumeScale) => Console.WriteLine($"[sound] {clip.name} at volume {volumeScale}");
    }

    public class Material
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public void SetColor(string name, Color value) => values[name] = value;
        public Vector4 GetVector(string name) => values.TryGetValue(name, out var v) ? (Vector4)v : default;
        public Color GetColor(string name) => values.TryGetValue(name, out var v) ? (Color)v : default;
    }

    public class Renderer : Component
    {
        public Material[] materials;
    }

    /// <summary>
    /// Only sprites can be loaded here, and a missing folder throws, where Unity returns an empty
    /// array.
    /// </summary>
    public static class Resources
    {
        /// <summary>A sprite for each file in Resources/path beside the program, named by its file, in name order.</summary>
        public static T[] LoadAll<T>(string path) where T : Sprite, new() =>
            Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", path)).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new T { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
    }

    public static class ScreenCapture
    {
        // The renderer's stand-in draws no pixels: the screenshot is a blank 1 x 1 PNG.
        public static void CaptureScreenshot(string filename) =>
            File.WriteAllBytes(filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII="));
    }

    public static class Application
    {
        public static event Action quitting;
        public static string persistentDataPath =>
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WhackAMole")).FullName;
        /// <summary>
        /// This only raises quitting and the process goes on; Program's loop ends on the flag it
        /// sets, whereas a Unity player exits.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        public static int Range(int minInclusive, int maxExclusive) => System.Random.Shared.Next(minInclusive, maxExclusive);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public class AnimationCurve
    {
        float timeStart, valueStart, timeEnd, valueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };

        public float Evaluate(float time) => time <= timeStart ? valueStart : time >= timeEnd ? valueEnd
            : valueStart + (valueEnd - valueStart) * (time - timeStart) / (timeEnd - timeStart);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public override string ToString() => $"({x:F3}, {y:F3}, {z:F3}, {w:F3})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color green => new Color(0, 1, 0);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (var call in listeners.ToList()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
        // The native size is the art's; the blank sprites that stand in for it have none to apply.
        public void SetNativeSize() { }
    }

    public class Text : MonoBehaviour
    {
        public string text;
    }

    /// <summary>
    /// There is no minValue or maxValue here: value is always clamped to 0 to 1, Unity's default
    /// range.
    /// </summary>
    public class Slider : MonoBehaviour
    {
        float current;
        public float value
        {
            get => current;
            set => current = Math.Clamp(value, 0f, 1f);
        }
    }

    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
        public bool interactable = true;
    }
}
