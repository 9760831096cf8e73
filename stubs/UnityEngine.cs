// Stand-in for the Unity engine (namespace UnityEngine), which can't run here: only the members that the
// game's scripts and the example call. Not a rebuilt engine: Engine is the frame loop that the host drives
// (Start, Update, physics, Invoke timers, coroutines); what the game asks of the device is added to Engine.Reports.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    // The frame loop: the host calls Frame() once a frame, Reset() before it lays out a new scene.
    public static class Engine
    {
        class Timer { public MonoBehaviour behaviour; public string method; public float at, repeat; }
        class Routine { public IEnumerator routine; public float at; public bool endOfFrame; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Routine> routines = new List<Routine>();
        static int frameCount;
        public static readonly List<string> Reports = new List<string>();
        public static bool quit;

        public static void Reset()
        {
            objects.Clear(); timers.Clear(); routines.Clear(); Reports.Clear();
            frameCount = 0; Time.time = 0; quit = false;
        }

        public static void Frame()
        {
            // Time advances by a fixed 0.02 s step, and the first frame reads time 0. Unity
            // measures real frame time and steps physics on its own fixed timestep, not once per
            // rendered frame as the next line does.
            Time.time = frameCount++ * Time.deltaTime;
            foreach (var body in All<Rigidbody2D>()) body.Step(Time.deltaTime);
            var behaviours = All<MonoBehaviour>();
            foreach (var b in behaviours.Where(b => !b.started)) { b.started = true; b.Call("Start"); }
            foreach (var b in behaviours) b.Call("Update");
            foreach (var t in timers.Where(t => t.at <= Time.time + 1e-4f).ToList())
            {
                if (t.repeat > 0) t.at += t.repeat; else timers.Remove(t);
                t.behaviour.Call(t.method);
            }
            foreach (bool endOfFrame in new[] { false, true })
                foreach (var r in routines.Where(r => r.endOfFrame == endOfFrame && r.at <= Time.time + 1e-4f).ToList())
                {
                    routines.Remove(r);
                    Resume(r.routine);
                }
        }

        internal static List<T> All<T>() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        internal static void AddTimer(MonoBehaviour behaviour, string method, float time, float repeat) =>
            timers.Add(new Timer { behaviour = behaviour, method = method, at = Time.time + time, repeat = repeat });

        // Runs a coroutine to its next yield and files it to be resumed when that yield says.
        internal static void Resume(IEnumerator routine)
        {
            try { if (!routine.MoveNext()) return; }
            catch (Exception e) { Log(e); return; }
            var wait = routine.Current as WaitForSeconds;
            routines.Add(new Routine { routine = routine, endOfFrame = routine.Current is WaitForEndOfFrame,
                at = Time.time + (wait != null ? wait.seconds : routine.Current is WaitForEndOfFrame ? 0 : Time.deltaTime / 2) });
        }

        // As Unity does, an exception in a script is logged and the frame goes on.
        internal static void Log(Exception e) => Reports.Add("exception: " + (e.InnerException ?? e).Message);
    }

    public static class Time
    {
        public static float deltaTime = 0.02f;
        public static float time;
    }

    public class Object
    {
        public string name;

        public static void Destroy(Object obj)
        {
            // Destroying a GameObject does nothing here, and a component is removed at once. Unity
            // destroys both kinds of object, at the end of the frame.
            if (obj is Component c) c.gameObject.components.Remove(c);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public void SetActive(bool value) => activeSelf = value;
        /// <summary>
        /// Inactive objects are found too, unlike Unity, whose Find returns only active ones.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name);

        public void SendMessage(string methodName, object value)
        {
            // A method that no script has is skipped silently here, while Unity's default option
            // logs an error when no receiver is found.
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) b.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Vector3 eulerAngles;
        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        // The direction turned by the body's rotation about z.
        public Vector3 TransformDirection(Vector3 direction)
        {
            double a = eulerAngles.z * Math.PI / 180, cos = Math.Cos(a), sin = Math.Sin(a);
            return new Vector3((float)(direction.x * cos - direction.y * sin), (float)(direction.x * sin + direction.y * cos), direction.z);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Calls a method of the script by name, as Unity's messages do.
        internal object Call(string methodName, params object[] args)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { return method?.Invoke(this, args); }
            catch (TargetInvocationException e) { Engine.Log(e); return null; }
        }

        public void Invoke(string methodName, float time) => Engine.AddTimer(this, methodName, time, 0);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddTimer(this, methodName, time, repeatRate);
        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Call(methodName));
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    public class Rigidbody2D : Component
    {
        public float angularVelocity;
        public float angularDrag = 0.05f;
        public float rotation;

        // A body of unit inertia: the torque is taken as an impulse, in degrees per second.
        public void AddTorque(float torque) => angularVelocity += torque;

        internal void Step(float dt)
        {
            angularVelocity /= 1 + dt * angularDrag;
            rotation += angularVelocity * dt;
            transform.eulerAngles = new Vector3(0, 0, rotation);
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class AudioSource : Component
    {
        public void Play()
        {
            // Plays nothing, unlike Unity: an active source only adds a report with its object's
            // name.
            if (gameObject.activeInHierarchy) Engine.Reports.Add("sound " + gameObject.name);
        }
    }

    public enum KeyCode { Escape }

    // Set by the host for one frame.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseDown, mouseHeld, mouseUp, escapeDown;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && escapeDown;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280, where Unity reports the device's screen size.
        /// </summary>
        public static readonly int width = 720, height = 1280;
    }

    public static class Application
    {
        public static string persistentDataPath;
        public static bool isEditor => false;
        public static void OpenURL(string url) => Engine.Reports.Add("open URL " + url);

        public static void Quit()
        {
            if (Engine.quit) return;
            Engine.quit = true;
            foreach (var b in Engine.All<MonoBehaviour>()) b.Call("OnApplicationQuit");
        }
    }

    // Kept in a file under Application.persistentDataPath, written at each change.
    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs
        {
            get
            {
                var p = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (p != path)
                {
                    path = p;
                    prefs = File.Exists(p) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(p)) : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        static void Set(string key, string value)
        {
            Prefs[key] = value;
            File.WriteAllText(path, JsonSerializer.Serialize(prefs));
        }

        public static string GetString(string key) => Prefs.TryGetValue(key, out var v) ? v : "";
        public static int GetInt(string key) => int.TryParse(GetString(key), out var v) ? v : 0;
        public static float GetFloat(string key) => float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0;
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value);
    }

    public static class Mathf
    {
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Sin(float f) => (float)Math.Sin(f);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 right => new Vector3(1, 0, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Angle(Vector3 from, Vector3 to)
        {
            float m = from.magnitude * to.magnitude;
            if (m < 1e-15f) return 0;
            float cos = Math.Clamp((from.x * to.x + from.y * to.y + from.z * to.z) / m, -1f, 1f);
            return (float)(Math.Acos(cos) * 180 / Math.PI);
        }

        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        // One frame of a critically damped spring towards the target, solved exactly.
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            float w = 2f / smoothTime, t = Time.deltaTime, e = (float)Math.Exp(-w * t);
            Vector3 offset = current - target, k = currentVelocity + offset * w;
            currentVelocity = (currentVelocity - k * (w * t)) * e;
            return target + (offset + k * t) * e;
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public static implicit operator Color32(Color c) => new Color32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
        static byte Byte(float f) => (byte)Math.Round(Math.Clamp(f, 0, 1) * 255);
    }

    public struct Rect
    {
        /// <summary>
        /// The arguments are dropped, unlike Unity's Rect, which keeps them.
        /// </summary>
        public Rect(float x, float y, float width, float height) { }
    }

    public enum TextureFormat { ARGB32, RGB24 }

    public class Texture2D : Object
    {
        public int width, height;
        public byte[] image; // the PNG this texture shows; null: blank

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Format and mip chain are ignored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        // Keeps the image, and takes its size from the PNG header.
        public bool LoadImage(byte[] data)
        {
            image = data;
            // Pixels are not decoded: width and height come from the PNG's IHDR chunk, bytes 16 to
            // 23. True is returned for any data long enough, where Unity returns false for data it
            // cannot load.
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return true;
        }

        public void ReadPixels(Rect source, int destX, int destY) => image = null; // the stand-in screen is blank
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            if (image != null) return image;
            var png = new MemoryStream();
            // A blank, transparent PNG of the texture's size, four bytes a pixel.
            new ImageWriter().WritePng(new byte[width * height * 4], width, height, ColorComponents.RedGreenBlueAlpha, png);
            return png.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// Rect, pivot and pixels per unit are ignored; only the texture is kept.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture };
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        float fill = 1;
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
        public bool raycastTarget = true;
        public float fillAmount { get => fill; set => fill = value < 0 ? 0 : value > 1 ? 1 : value; }
    }

    public class Text : Component
    {
        public string text = "";
        public Color color;
    }

    public class Button : Component
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void Invoke()
            {
                foreach (var call in listeners.ToList())
                    try { call(); } catch (Exception e) { Engine.Log(e); }
            }
        }

        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
