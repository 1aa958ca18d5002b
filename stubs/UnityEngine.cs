// Stand-in for the Unity engine, not Unity's code: what the scripts call, run frame by frame by Engine.Frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;
using N = System.Numerics;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;

    /// <summary>
    /// Destroys the object at once, in the middle of the frame. Unity delays destruction until
    /// after the current Update loop.
    /// </summary>
    public static void Destroy(Object obj) => obj?.Kill();
    public static void DontDestroyOnLoad(Object obj) => ((GameObject)obj).transform.root.gameObject.keep = true;
    internal virtual void Kill() { }
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a?.destroyed ?? true) && (b?.destroyed ?? true);
    public static bool operator !=(Object a, Object b) => !(a == b);

    // Serialized fields are copied, repointed from the original into the copy.
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var map = new Dictionary<Object, Object>();
        GameObject copy = Copy(original, null, map);
        copy.transform.SetPositionAndRotation(position, rotation);
        // Only values that are Objects or Object arrays are repointed into the copy. Any other
        // reference, such as a list, stays shared between original and copy, whereas Unity copies
        // serialized lists.
        foreach (var (src, dst) in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Engine.Declared))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(dst, Map(f.GetValue(src), map));
        // Awake goes to every copied component, even those on inactive objects. Unity leaves those
        // unawakened until they become active.
        foreach (Component c in map.Values.OfType<Component>().ToList())
            Engine.Send(c, "Awake");
        return copy;
    }

    static object Map(object v, Dictionary<Object, Object> map)
    {
        if (v is Object o)
            return map.GetValueOrDefault(o, o);
        if (v is Object[] a)
        {
            a = (Object[])a.Clone();
            for (int i = 0; i < a.Length; i++)
                a[i] = (Object)Map(a[i], map);
            return a;
        }
        return v;
    }

    static GameObject Copy(GameObject o, Transform parent, Dictionary<Object, Object> map)
    {
        var c = new GameObject { active = o.active };
        Transform t = c.transform;
        (t.parent, t.localPosition, t.localRotation, t.localScale) = (parent, o.transform.localPosition, o.transform.localRotation, o.transform.localScale);
        (map[o], map[o.transform]) = (c, t);
        foreach (Component k in o.components.Where(k => !(k is Transform)))
            map[k] = c.Add((Component)Activator.CreateInstance(k.GetType()));
        foreach (Transform child in o.transform.children)
            Copy(child.gameObject, t, map);
        return c;
    }
}

public sealed class GameObject : Object
{
    public bool prefab; // stand-in only: a template; its components never wake
    internal bool keep, active = true;
    internal List<Component> components = new();
    public Transform transform;

    public GameObject()
    {
        transform = Add(new Transform());
        Engine.objects.Add(this);
    }

    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    internal bool Live => !destroyed && !transform.root.gameObject.prefab;
    public void SetActive(bool value) => active = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        T c = Add(new T());
        // Here Awake depends only on the object being live, not on it being active, and OnEnable
        // is never sent. Unity waits for an active object and also calls OnEnable.
        if (Live)
            Engine.Send(c, "Awake");
        return c;
    }

    internal T Add<T>(T c) where T : Component
    {
        (c.gameObject = this).components.Add(c);
        return c;
    }

    internal override void Kill()
    {
        if (destroyed)
            return;
        transform.children.ToList().ForEach(t => t.gameObject.Kill());
        components.ToList().ForEach(c => c.Kill());
        destroyed = transform.destroyed = true;
        Engine.objects.Remove(this);
    }
}

public class Component : Object
{
    internal bool started;
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal override void Kill()
    {
        if (destroyed || this is Transform)
            return;
        if (gameObject.Live)
            Engine.Send(this, "OnDestroy");
        destroyed = true;
        gameObject.components.Remove(this);
    }
}

public class MonoBehaviour : Component { }

public class Transform : Component
{
    public Vector3 localPosition, localScale = new(1, 1, 1);
    public Quaternion localRotation = Quaternion.identity;
    public Transform parent; // set once, keeping the local values, as SetParent(p, false) does
    internal IEnumerable<Transform> children => Engine.objects.Select(o => o.transform).Where(t => t.parent == this).ToList();
    public Transform root => parent == null ? this : parent.root;
    public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * new Vector3(1, 0, 0);
    public Vector3 up => rotation * Vector3.up;

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public void SetPositionAndRotation(Vector3 p, Quaternion r) => (position, rotation) = (p, r);
}

// An axis-aligned box: its object's position ± localScale/2.
public class Collider : Component
{
    public bool isTrigger;

    internal bool Holds(Vector3 p, Vector3 pad)
    {
        // Only localScale and world position count, so a parent's scale or any rotation never
        // changes the box. A Unity BoxCollider follows both.
        Vector3 d = p - transform.position, s = transform.localScale + pad;
        return Math.Abs(d.x) * 2 <= s.x && Math.Abs(d.y) * 2 <= s.y && Math.Abs(d.z) * 2 <= s.z;
    }
}

public class TextMesh : Component { public string text; }

public class Camera : Component
{
    public static Camera main; // the host names it

    // A perspective ray (field of view 60) through a pixel of an 800 x 600 screen.
    public Ray ScreenPointToRay(Vector3 pos)
    {
        float t = MathF.Tan(30 * Mathf.Deg2Rad);
        Vector3 dir = new((pos.x / 400 - 1) * t * 4 / 3, (pos.y / 300 - 1) * t, 1);
        return new Ray(transform.position, transform.rotation * dir);
    }
}

public struct Ray
{
    public Vector3 origin, direction;
    public Ray(Vector3 o, Vector3 d) => (origin, direction) = (o, d.normalized);
}

public struct RaycastHit
{
    public Vector3 point;
    public Collider collider;
    public Transform transform => collider.transform;
}

public static class Physics
{
    public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity);

    // The nearest box within maxDistance; a box that holds the origin is not hit.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
    {
        hit = default;
        Vector3 d = direction.normalized;
        foreach (Collider c in Engine.Live<Collider>().Where(c => !c.Holds(origin, default)))
        {
            Vector3 lo = c.transform.position - c.transform.localScale * 0.5f, hi = lo + c.transform.localScale;
            float near = 0, far = maxDistance;
            for (int i = 0; i < 3; i++) // d[i] == 0 gives ±infinity: always or never between those faces
            {
                float a = (lo[i] - origin[i]) / d[i], b = (hi[i] - origin[i]) / d[i];
                (near, far) = (Math.Max(near, Math.Min(a, b)), Math.Min(far, Math.Max(a, b)));
            }
            if (near <= far)
                (hit, maxDistance) = (new() { point = origin + d * near, collider = c }, near);
        }
        return hit.collider != null;
    }
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z = 0) => (this.x, this.y, this.z) = (x, y, z);
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 down => -up;
    public static Vector3 forward => new(0, 0, 1);
    public float this[int i] => i == 0 ? x : i == 1 ? y : z;
    public float magnitude => MathF.Sqrt(Dot(this, this));
    public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : default;
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
    public static Vector3 ProjectOnPlane(Vector3 v, Vector3 n) => v - n * (Dot(v, n) / Dot(n, n));
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
    public static Vector3 operator -(Vector3 a) => a * -1;
    public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
    public static Vector3 operator *(float f, Vector3 a) => a * f;
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator *(Vector2 a, float f) => new(a.x * f, a.y * f);
    public static Vector2 operator *(float f, Vector2 a) => a * f;
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y);
}

// Left-handed; Euler angles turn Z, then X, then Y, as System.Numerics' roll, pitch and yaw.
public struct Quaternion
{
    internal N.Quaternion q;
    public static Quaternion identity => new() { q = N.Quaternion.Identity };
    public static Quaternion Euler(Vector3 e) => new() { q = N.Quaternion.CreateFromYawPitchRoll(e.y * Mathf.Deg2Rad, e.x * Mathf.Deg2Rad, e.z * Mathf.Deg2Rad) };
    public static Quaternion Inverse(Quaternion r) => new() { q = N.Quaternion.Inverse(r.q) };
    public static Quaternion operator *(Quaternion a, Quaternion b) => new() { q = a.q * b.q };

    public static Vector3 operator *(Quaternion r, Vector3 v)
    {
        N.Vector3 n = N.Vector3.Transform(new(v.x, v.y, v.z), r.q);
        return new(n.X, n.Y, n.Z);
    }

    public Vector3 eulerAngles => new Vector3(Deg(MathF.Asin(Mathf.Clamp(2 * (q.W * q.X - q.Y * q.Z), -1, 1))),
        Deg(MathF.Atan2(2 * (q.W * q.Y + q.X * q.Z), 1 - 2 * (q.X * q.X + q.Y * q.Y))), Deg(MathF.Atan2(2 * (q.W * q.Z + q.X * q.Y), 1 - 2 * (q.X * q.X + q.Z * q.Z))));

    static float Deg(float radians) => (radians / Mathf.Deg2Rad % 360 + 360) % 360;
}

public static class Mathf
{
    public const float Deg2Rad = MathF.PI / 180;
    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Pow(float f, float p) => MathF.Pow(f, p);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max);
}

public static class Random
{
    static System.Random random = new();
    public static int Range(int min, int max) => random.Next(min, max);
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
}

/// <summary>
/// Every frame here is a fixed 1/60 s. In Unity, deltaTime follows the real frame time and varies.
/// </summary>
public static class Time { public const float deltaTime = 1f / 60, unscaledDeltaTime = deltaTime; }

public enum KeyCode { L }
public enum CursorLockMode { None, Locked }

public static class Cursor { public static CursorLockMode lockState; public static bool visible = true; }

// What the host holds or presses; a press lasts one frame.
public static class Input
{
    public static Vector3 mousePosition;
    public static Dictionary<string, float> axes = new(); // stand-in only, as are held and pressed: the host's input
    public static HashSet<string> held = new(), pressed = new();
    public static float GetAxis(string name) => axes.GetValueOrDefault(name);
    public static bool GetButton(string name) => held.Contains(name);
    public static bool GetButtonDown(string name) => pressed.Contains(name);
    public static bool GetKeyDown(KeyCode key) => pressed.Contains(key.ToString());
    public static bool GetMouseButtonDown(int button) => pressed.Contains("Mouse" + button);
    public static void Press(string name) => pressed.Add(name);

    public static void Click(float x, float y)
    {
        mousePosition = new(x, y);
        Press("Mouse0");
    }
}

public static class Debug
{
    public static void Log(object message) => Console.Error.WriteLine(message);
    public static void LogError(object message) => Log(message);
}

public static class Gizmos { public static void DrawLine(Vector3 from, Vector3 to) { } } // a renderer: nothing is drawn
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class SerializeField : Attribute { }

// Stand-in only: Unity's frame loop.
public static class Engine
{
    internal static List<GameObject> objects = new();
    static Loop loop = new();
    static HashSet<(Collider, Collider)> touching = new();
    public const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // Awaits resume, Start, Update, triggers, OnDrawGizmos, a scene load; then deltaTime passes.
    public static void Frame(int frames = 1)
    {
        for (; frames > 0; frames--)
        {
            loop.Run();
            List<Component> all = Live<Component>();
            foreach (Component c in all.Where(c => !c.started).ToList())
            {
                c.started = true;
                Send(c, "Start");
            }
            all.ForEach(c => Send(c, "Update"));
            Triggers();
            Live<Component>().ForEach(c => Send(c, "OnDrawGizmos"));
            SceneManager.Finish();
            Input.pressed.Clear();
            Thread.Sleep(TimeSpan.FromSeconds(Time.deltaTime));
        }
    }

    // Stand-in only: a fresh run, as when play mode starts.
    public static void Reset()
    {
        objects.ToList().ForEach(Object.Destroy);
        (loop, Cursor.lockState, Cursor.visible) = (new Loop(), CursorLockMode.None, true);
        SynchronizationContext.SetSynchronizationContext(loop);
        (touching, Input.axes, Input.held, Input.pressed) = (new(), new(), new(), new());
    }

    internal static List<T> Live<T>() => objects.Where(o => o.Live && o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

    static void Triggers()
    {
        List<Collider> cs = Live<Collider>();
        var now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < cs.Count; i++)
            for (int j = i + 1; j < cs.Count; j++)
            {
                Collider a = cs[i], b = cs[j];
                // No Rigidbody is needed, and only OnTriggerEnter is sent, once per pair until
                // they part. Unity needs a Rigidbody on one side and also sends OnTriggerStay and
                // OnTriggerExit.
                if ((a.isTrigger || b.isTrigger) && a.Holds(b.transform.position, b.transform.localScale) && now.Add((a, b)) && !touching.Contains((a, b)))
                {
                    a.gameObject.components.ToList().ForEach(c => Send(c, "OnTriggerEnter", b));
                    b.gameObject.components.ToList().ForEach(c => Send(c, "OnTriggerEnter", a));
                }
            }
        touching = now;
    }

    // A message, found by name even when private, as Unity finds it.
    internal static void Send(Component c, string message, params object[] args)
    {
        MethodInfo m = null;
        for (Type t = c.GetType(); m == null && t != null; t = t.BaseType)
            m = t.GetMethod(message, Declared);
        if (m != null && !c.destroyed)
            m.Invoke(c, args);
    }

    // Awaits resume at a frame's start, as under Unity's synchronization context.
    class Loop : SynchronizationContext
    {
        ConcurrentQueue<(SendOrPostCallback, object)> queue = new();
        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

        public void Run()
        {
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out var work); n--)
                work.Item1(work.Item2);
        }
    }
}
