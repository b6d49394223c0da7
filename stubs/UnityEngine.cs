// Stand-in for the Unity engine (UnityEngine), which can't be had here. It renders nothing: Engine
// runs frames in simulated time, calls the scripts' messages and coroutines as Unity does, and
// prints one line for every visible change (an object shown or hidden, an animation, a sound...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public static class Engine {
    internal static readonly List<GameObject> objects = new List<GameObject>();
    public static readonly List<string> log = new List<string>();
    public static TextWriter output = Console.Out;
    public static double time;
    internal static bool loaded;
    static readonly List<Coroutine> _coroutines = new List<Coroutine>();
    static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

    public static void Print(string line) {
      log.Add(line);
      output?.WriteLine("{0,7:0.00}s {1}", time, line);
    }

    // A new run, as Unity's domain reload makes it: no object, coroutine or event listener of a
    // former run is left, and PlayerPrefs are read again from their file.
    public static void Reset() {
      objects.Clear(); _coroutines.Clear(); log.Clear();
      loaded = false; time = 0; Application.quit = false; Input.released.Clear(); PlayerPrefs.Reload();
      string stubs = typeof(Engine).Assembly.GetName().Name;
      foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
        if (a == typeof(Engine).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == stubs))
          foreach (Type t in a.GetTypes().Where(t => !t.ContainsGenericParameters))
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
              if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
    }

    // Calls a message such as "Update" on the most derived type that declares it, public or not.
    internal static object Call(object target, string method) {
      Type type = target.GetType();
      if (!_methods.TryGetValue((type, method), out MethodInfo m)) {
        for (Type t = type; m == null && t != null; t = t.BaseType)
          m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
        _methods[(type, method)] = m;
      }
      return m?.Invoke(target, null);
    }

    static List<T> Active<T>() { return objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToList(); }

    internal static void Wake(MonoBehaviour m) {
      if (!m.awake) { m.awake = true; Call(m, "Awake"); }
      Call(m, "OnEnable");
    }

    // One frame: Awake and OnEnable when the scene loads, Start once before the first Update, then
    // FixedUpdate and physics, Update, the coroutines that are due, LateUpdate.
    public static void Frame() {
      if (!loaded) { loaded = true; foreach (MonoBehaviour m in Active<MonoBehaviour>()) Wake(m); }
      foreach (MonoBehaviour m in Active<MonoBehaviour>().Where(m => !m.started)) { m.started = true; Call(m, "Start"); }
      time += Time.deltaTime;
      foreach (MonoBehaviour m in Active<MonoBehaviour>()) Call(m, "FixedUpdate");
      foreach (Rigidbody r in Active<Rigidbody>()) r.Step(Time.deltaTime);
      foreach (MonoBehaviour m in Active<MonoBehaviour>()) Call(m, "Update");
      foreach (Coroutine c in _coroutines.ToList()) if (!c.done && time >= c.resumeAt - 1e-4) Step(c);
      _coroutines.RemoveAll(c => c.done);
      foreach (MonoBehaviour m in Active<MonoBehaviour>()) Call(m, "LateUpdate");
      Input.released.Clear();
    }

    public static void Run(double seconds) {
      double end = time + seconds - 1e-4;
      while (time < end && !Application.quit) Frame();
    }

    // A started coroutine runs at once up to its first yield.
    internal static Coroutine StartRoutine(Component owner, IEnumerator routine, string name) {
      Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
      _coroutines.Add(c);
      Step(c);
      return c;
    }

    static void Step(Coroutine c) {
      if (!c.routine.MoveNext()) { c.done = true; return; }
      c.resumeAt = time + (c.routine.Current is WaitForSeconds w ? w.seconds : Time.deltaTime / 2.0);
    }

    internal static void StopRoutines(Func<Coroutine, bool> which) { foreach (Coroutine c in _coroutines.Where(which)) c.done = true; }

    // Runs the action after that much game time, or on the next frame; the owner's deactivation cancels it.
    public static void Invoke(Component owner, float seconds, Action action) { StartRoutine(owner, After(seconds, action), null); }

    static IEnumerator After(float seconds, Action action) {
      yield return seconds > 0 ? new WaitForSeconds(seconds) : null;
      action();
    }
  }

  public class Object {
    public virtual string name { get; set; }
    public static T[] FindObjectsOfType<T>() where T : Component {
      return Engine.objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToArray();
    }
  }

  public class Component : Object {
    public GameObject gameObject;
    public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
    public Transform transform { get { return gameObject.transform; } }
    public Renderer renderer { get { return GetComponent<Renderer>(); } }
    public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    public Camera camera { get { return GetComponent<Camera>(); } }
    public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
  }

  public class Transform : Component {
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
  }

  public class MonoBehaviour : Component {
    internal bool awake, started;
    public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
    public Coroutine StartCoroutine(string methodName) { return Engine.StartRoutine(this, (IEnumerator)Engine.Call(this, methodName), methodName); }
    public void StopCoroutine(string methodName) { Engine.StopRoutines(c => c.owner == this && c.name == methodName); }
  }

  public class Coroutine {
    internal Component owner;
    internal IEnumerator routine;
    internal string name;
    internal double resumeAt;
    internal bool done;
  }

  public class WaitForSeconds {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  public class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;

    public GameObject(string name) {
      this.name = name;
      transform = AddComponent<Transform>();
      Engine.objects.Add(this);
    }

    public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

    public T AddComponent<T>() where T : Component, new() {
      T c = new T { gameObject = this };
      components.Add(c);
      if (c is MonoBehaviour m && Engine.loaded && activeSelf) Engine.Wake(m);
      return c;
    }

    // Hiding calls OnDisable and stops the object's coroutines; showing calls (Awake and) OnEnable.
    public void SetActive(bool value) {
      if (value == activeSelf) return;
      activeSelf = value;
      if (!Engine.loaded) return;
      Engine.Print((value ? "shown: " : "hidden: ") + name);
      if (!value) Engine.StopRoutines(c => c.owner != null && c.owner.gameObject == this);
      foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList()) {
        if (value) Engine.Wake(m); else Engine.Call(m, "OnDisable");
      }
    }

    /// <summary>
    /// With no method of that name on the object, this stub does nothing, unlike Unity, which by
    /// default logs an error that the message had no receiver.
    /// </summary>
    public void SendMessage(string methodName) {
      foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList()) Engine.Call(m, methodName);
    }
  }

  // Play records the state and raises the animation events of the scene's clip for that state.
  public class Animator : Component {
    public string state;
    readonly List<(string state, float time, string method)> _events = new List<(string, float, string)>();

    public void AddEvent(string state, float time, string methodName) { _events.Add((state, time, methodName)); }

    public void Play(string stateName) {
      Engine.StopRoutines(c => c.owner == this);
      state = stateName;
      Engine.Print(name + " plays " + stateName);
      foreach (var e in _events.Where(e => e.state == stateName)) Engine.Invoke(this, e.time, () => gameObject.SendMessage(e.method));
    }
  }

  public class AudioSource : Component {
    public float volume = 1f;
    public void Play() { Engine.Print("sound: " + name); }
    /// <summary>
    /// The body is empty here, unlike Unity, where Stop halts the playing clip.
    /// </summary>
    public void Stop() { }
  }

  public class ParticleSystem : Component {
    public void Play() { Engine.Print("particles: " + name); }
  }

  public class Material {
    /// <summary>
    /// Kept apart from the colours set by SetColor, unlike Unity, where color is the same value as
    /// the "_Color" property.
    /// </summary>
    public Color color;
    readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
    readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
    public void SetColor(string propertyName, Color value) { _colors[propertyName] = value; }
    public Color GetColor(string propertyName) { return _colors[propertyName]; }
    public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }
    public Vector2 GetTextureOffset(string propertyName) { return _offsets[propertyName]; }
  }

  public class Renderer : Component {
    public Material material = new Material();
  }

  public class MeshRenderer : Renderer { }

  public class Camera : Component {
    /// <summary>
    /// A field the scene sets by hand, unlike Unity, where main is a read-only property that finds
    /// the enabled camera tagged MainCamera.
    /// </summary>
    public static Camera main;
    public Rect rect = new Rect(0, 0, 1, 1);
    public float orthographicSize = 5f;

    // A plain orthographic projection: the camera's position is the centre of the screen and
    // orthographicSize is half the screen's height in world units.
    public Vector3 WorldToScreenPoint(Vector3 position) {
      Vector3 d = position - transform.position;
      float pixelsPerUnit = Screen.height / (2f * orthographicSize);
      return new Vector3(Screen.width / 2f + d.x * pixelsPerUnit, Screen.height / 2f + d.y * pixelsPerUnit, d.z);
    }
  }

  public static class Screen {
    /// <summary>
    /// Fixed and writable here; in Unity, Screen.width and height are read-only and give the real
    /// display size.
    /// </summary>
    public static int width = 800;
    public static int height = 600;
  }

  // AddForce is integrated over each fixed step, with Physics' gravity while useGravity is on.
  public class Rigidbody : Component {
    public bool useGravity = true;
    public float mass = 1f;
    public Vector3 velocity;
    Vector3 _force;
    public Vector3 position { get { return transform.position; } set { transform.position = value; } }
    public void AddForce(Vector3 force) { _force = _force + force; }

    internal void Step(float dt) {
      // Gravity is fixed at Unity's default of 9.81 downward; there is no Physics.gravity to
      // change it, and no drag or collisions.
      Vector3 acceleration = _force / mass + (useGravity ? new Vector3(0, -9.81f, 0) : new Vector3());
      velocity = velocity + acceleration * dt;
      position = position + velocity * dt;
      _force = new Vector3();
    }
  }

  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
  }

  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
    public float magnitude { get { return Mathf.Sqrt(x * x + y * y + z * z); } }
    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
  }

  public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

    // The shortest turn from Vector3.forward to the given direction.
    public static Quaternion LookRotation(Vector3 forward) {
      Vector3 f = forward / forward.magnitude;
      float dot = Vector3.Dot(Vector3.forward, f);
      if (dot < -0.9999f) return new Quaternion(0, 1, 0, 0);
      Vector3 c = Vector3.Cross(Vector3.forward, f);
      float s = Mathf.Sqrt(2f * (1f + dot));
      return new Quaternion(c.x / s, c.y / s, c.z / s, s / 2f);
    }
  }

  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color red { get { return new Color(1, 0, 0); } }
    public static Color blue { get { return new Color(0, 0, 1); } }
    public static Color operator +(Color p, Color q) { return new Color(p.r + q.r, p.g + q.g, p.b + q.b, p.a + q.a); }
    public static Color operator *(Color p, float d) { return new Color(p.r * d, p.g * d, p.b * d, p.a * d); }
    public static Color Lerp(Color p, Color q, float t) { t = Mathf.Clamp(t, 0, 1); return p * (1 - t) + q * t; }
  }

  public struct Rect {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public static bool operator ==(Rect p, Rect q) { return p.Equals(q); }
    public static bool operator !=(Rect p, Rect q) { return !p.Equals(q); }
    public override bool Equals(object o) { return o is Rect q && x == q.x && y == q.y && width == q.width && height == q.height; }
    public override int GetHashCode() { return (x, y, width, height).GetHashCode(); }
  }

  public static class Mathf {
    public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
    public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
    public static float Clamp(float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
    public static float Repeat(float t, float length) { return t - (float)Math.Floor(t / length) * length; }
    public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - Math.Abs(t - length); }
  }

  public static class Time {
    /// <summary>
    /// A fixed 0.02 s a frame, unlike Unity, where deltaTime is read-only and measured each frame.
    /// </summary>
    public static float deltaTime = 0.02f;
    public static float time { get { return (float)Engine.time; } }
  }

  public static class Debug {
    public static void Log(object message) { Console.Error.WriteLine(message); }
  }

  // Ints only, kept in a file so that they last across runs.
  public static class PlayerPrefs {
    public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
    static Dictionary<string, int> _prefs;

    static Dictionary<string, int> prefs {
      get {
        return _prefs ??= File.Exists(path)
          ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => int.Parse(p[1]))
          : new Dictionary<string, int>();
      }
    }

    internal static void Reload() { _prefs = null; }
    public static int GetInt(string key, int defaultValue = 0) { return prefs.TryGetValue(key, out int v) ? v : defaultValue; }
    /// <summary>
    /// Changes stay in memory until Save; unlike Unity, nothing writes them on quit.
    /// </summary>
    public static void SetInt(string key, int value) { prefs[key] = value; }
    public static void Save() { File.WriteAllLines(path, prefs.Select(p => p.Key + "\t" + p.Value)); }
    public static void DeleteAll() { _prefs = new Dictionary<string, int>(); File.Delete(path); }
  }

  public enum RuntimePlatform { Android, OSXEditor, LinuxPlayer }

  public static class Application {
    public static RuntimePlatform platform = RuntimePlatform.Android;
    public static bool quit;
    public static void OpenURL(string url) { Engine.Print("open URL: " + url); }
    /// <summary>
    /// Only sets the flag that Program's loop and Engine.Run check, unlike Unity, where Quit ends
    /// the player.
    /// </summary>
    public static void Quit() { quit = true; Engine.Print("quit"); }
  }

  public enum KeyCode { Escape }

  public static class Input {
    internal static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
    // The start presses and releases a key; GetKeyUp is true for the next frame.
    public static void Release(KeyCode key) { released.Add(key); }
    public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }
  }

  public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

  public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
  public class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
  public class ExecuteInEditMode : Attribute { }
}
