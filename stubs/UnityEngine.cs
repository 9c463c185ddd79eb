// Stand-in for the Unity engine, which can't be had here: not the engine, only the types and members
// that the game's scripts call, and a frame loop (Engine) that plays the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;

    public static implicit operator bool(Object o)
    {
        return o != null && !o.destroyed;
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform { get { return gameObject.transform; } }
    public Animation animation { get { return GetComponent<Animation>(); } }

    public T GetComponent<T>()
    {
        return gameObject.GetComponent<T>();
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;

    public void StartCoroutine(string methodName)
    {
        Engine.Run((IEnumerator)GetType().GetMethod(methodName, Engine.Flags).Invoke(this, null));
    }

    internal void Call(string method)
    {
        GetType().GetMethod(method, Engine.Flags)?.Invoke(this, null);
    }
}

public class GameObject : Object
{
    public int layer;
    public Transform transform;
    internal bool active = true;
    internal List<Component> components = new List<Component>();

    /// <summary>
    /// The second argument is a parent to attach under, unlike Unity's constructor, whose further
    /// arguments are component types.
    /// </summary>
    public GameObject(string name, GameObject parent = null)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        if (parent != null)
        {
            transform.parent = parent.transform;
            parent.transform.children.Add(transform);
        }
        Engine.objects.Add(this);
    }

    public bool activeInHierarchy
    {
        get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value)
    {
        // Only sets the flag, whereas Unity also runs OnEnable or OnDisable on the object's
        // behaviours.
        active = value;
    }

    public T GetComponent<T>()
    {
        return components.OfType<T>().FirstOrDefault();
    }

    // Awake runs at once, except while a scene is built: then it runs when the build is done.
    public T AddComponent<T>() where T : Component, new()
    {
        T c = new T();
        c.gameObject = this;
        components.Add(c);
        if (!Engine.building && c is MonoBehaviour)
            (c as MonoBehaviour).Call("Awake");
        return c;
    }

    /// <summary>
    /// Finds inactive objects too, unlike Unity, whose GameObject.Find returns only active ones.
    /// </summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/', 2);
        GameObject root = Engine.objects.FirstOrDefault(o => o.transform.parent == null && o.name == parts[0]);
        if (root == null || parts.Length == 1)
            return root;
        Transform t = root.transform.Find(parts[1]);
        return t == null ? null : t.gameObject;
    }
}

public class Transform : Component
{
    public Transform parent;
    internal List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Vector3 localEulerAngles { set { localRotation = Quaternion.Euler(value.x, value.y, value.z); } }

    public Quaternion rotation
    {
        get { return parent == null ? localRotation : parent.rotation * localRotation; }
        set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
    }

    public Vector3 position
    {
        get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
        set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
    }

    public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
    public Vector3 forward { get { return rotation * Vector3.forward; } }

    public Transform Find(string path)
    {
        Transform t = this;
        foreach (string part in path.Split('/'))
        {
            t = t.children.FirstOrDefault(c => c.gameObject.name == part);
            if (t == null)
                return null;
        }
        return t;
    }

    public Transform FindChild(string path)
    {
        return Find(path);
    }

    // Turns the forward at the point with no roll, as Unity's LookAt does with the world's up.
    public void LookAt(Vector3 worldPosition)
    {
        Vector3 d = worldPosition - position;
        if (d.magnitude > 0)
            rotation = Quaternion.Euler((float)Math.Asin(-d.y / d.magnitude) * Mathf.Rad2Deg, (float)Math.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
    }

    public void Translate(Vector3 translation)
    {
        position += rotation * translation;
    }
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }
    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

    public static float Distance(Vector3 a, Vector3 b)
    {
        return (a - b).magnitude;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

    public override string ToString()
    {
        return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }
}

public struct Quaternion
{
    N.Quaternion q;

    public static Quaternion identity { get { return new Quaternion { q = N.Quaternion.Identity }; } }

    // Unity's order: z first, then x, then y.
    public static Quaternion Euler(float x, float y, float z)
    {
        return new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad) };
    }

    public static Quaternion Inverse(Quaternion r)
    {
        return new Quaternion { q = N.Quaternion.Inverse(r.q) };
    }

    public Vector3 eulerAngles
    {
        get
        {
            Vector3 f = this * Vector3.forward, r = this * new Vector3(1, 0, 0), u = this * Vector3.up;
            Vector3 e = new Vector3((float)Math.Asin(Math.Clamp(-f.y, -1, 1)), (float)Math.Atan2(f.x, f.z), (float)Math.Atan2(r.y, u.y)) * Mathf.Rad2Deg;
            return new Vector3((e.x + 360) % 360, (e.y + 360) % 360, (e.z + 360) % 360);
        }
    }

    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
        return new Quaternion { q = a.q * b.q };
    }

    public static Vector3 operator *(Quaternion r, Vector3 v)
    {
        N.Vector3 t = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), r.q);
        return new Vector3(t.X, t.Y, t.Z);
    }
}

public static class Mathf
{
    public const float Deg2Rad = (float)Math.PI / 180, Rad2Deg = 180 / (float)Math.PI;

    public static float Clamp01(float value)
    {
        return Math.Clamp(value, 0, 1);
    }

    // Turns the shorter way round from a to b.
    public static float LerpAngle(float a, float b, float t)
    {
        float delta = ((b - a) % 360 + 360) % 360;
        if (delta > 180)
            delta -= 360;
        return a + delta * Clamp01(t);
    }
}

public static class Time
{
    public static float deltaTime, time, timeScale = 1;
}

public enum KeyCode { Space, C, M }

public static class Input
{
    internal static KeyCode[] keys = new KeyCode[0];
    public static bool anyKeyDown { get { return keys.Length > 0; } }

    public static bool GetKeyDown(KeyCode key)
    {
        return keys.Contains(key);
    }
}

public struct RaycastHit
{
    public Vector3 point;
    public float distance;
}

// An axis-aligned box of this size round its transform's position.
public class BoxCollider : Component
{
    public Vector3 size = new Vector3(1, 1, 1);
}

public static class Physics
{
    // Hits the nearest box on a layer of the mask within the distance; a box round the origin is not hit.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        hitInfo = new RaycastHit { distance = maxDistance };
        bool hit = false;
        N.Vector3 o = new N.Vector3(origin.x, origin.y, origin.z), d = N.Vector3.Normalize(new N.Vector3(direction.x, direction.y, direction.z));
        foreach (GameObject g in Engine.objects.Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0 && g.GetComponent<BoxCollider>() != null))
        {
            Vector3 c = g.transform.position, s = g.GetComponent<BoxCollider>().size * 0.5f;
            N.Vector3 t1 = (new N.Vector3(c.x - s.x, c.y - s.y, c.z - s.z) - o) / d, t2 = (new N.Vector3(c.x + s.x, c.y + s.y, c.z + s.z) - o) / d;
            N.Vector3 near = N.Vector3.Min(t1, t2), far = N.Vector3.Max(t1, t2);
            float enter = Math.Max(near.X, Math.Max(near.Y, near.Z)), exit = Math.Min(far.X, Math.Min(far.Y, far.Z));
            if (enter >= 0 && enter <= exit && enter <= hitInfo.distance)
            {
                hit = true;
                hitInfo.distance = enter;
                hitInfo.point = origin + new Vector3(d.X, d.Y, d.Z) * enter;
            }
        }
        return hit;
    }
}

public struct LayerMask
{
    static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, null, "City", "Track" };
    public int value;

    public static int NameToLayer(string layerName)
    {
        return Array.IndexOf(names, layerName);
    }

    public static implicit operator int(LayerMask mask) { return mask.value; }
    public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
}

public class Camera : Behaviour
{
    public float fov = 60;
}

public class Animation : Behaviour
{
    /// <summary>
    /// Reports playing from the start, with no clip, until Stop; Unity's Animation reports playing
    /// only while a clip runs.
    /// </summary>
    public bool isPlaying = true;

    public void Stop()
    {
        isPlaying = false;
    }
}

public class AudioClip : Object
{
    public float length;

    public AudioClip(string name, float length)
    {
        this.name = name;
        this.length = length;
    }
}

public enum AudioRolloffMode { Logarithmic, Linear, Custom }

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float volume = 1, maxDistance = 500;
    public AudioRolloffMode rolloffMode;
    // The stand-in's record of the clips played once, in order.
    public List<AudioClip> oneShots = new List<AudioClip>();
    float end = -1;

    public bool isPlaying { get { return Time.time < end; } }

    public void Play()
    {
        end = clip == null ? -1 : Time.time + clip.length;
    }

    public void Stop()
    {
        end = -1;
    }

    public void PlayOneShot(AudioClip oneShot)
    {
        oneShots.Add(oneShot);
    }
}

public class Texture : Object { }

public class Material : Object { }

public static class Resources
{
    // A Texture where the Resources folder beside the build holds an image of that name.
    public static Object Load(string path)
    {
        return File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new Texture { name = path } : null;
    }
}

public class AsyncOperation
{
    public bool isDone;
    /// <summary>
    /// A load asked for with LoadLevelAsync completes after a fixed five frames here, whatever the
    /// scene, while Unity's takes as long as the loading does.
    /// </summary>
    internal int level, frames = 5;
}

public static class Application
{
    public static int loadedLevel;
    public static string loadedLevelName;

    public static void LoadLevel(int index)
    {
        Engine.pending = index;
    }

    public static void LoadLevel(string name)
    {
        // An unregistered name throws InvalidOperationException from First, where Unity logs an
        // error and loads nothing.
        Engine.pending = Engine.scenes.First(s => s.Value.Key == name).Key;
    }

    public static AsyncOperation LoadLevelAsync(int index)
    {
        return Engine.async = new AsyncOperation { level = index };
    }
}

public class WaitForSeconds
{
    internal float until;

    public WaitForSeconds(float seconds)
    {
        until = Time.time + seconds;
    }
}

public class WaitForEndOfFrame { }

public static class Debug
{
    public static void LogError(object message)
    {
        Console.Error.WriteLine(message);
    }
}

public struct Color
{
    public float r, g, b, a;
    public static Color white { get { return new Color { r = 1, g = 1, b = 1, a = 1 }; } }
    public static Color black { get { return new Color { a = 1 }; } }
}

public struct Color32
{
    public byte r, g, b, a;

    public static implicit operator Color32(Color c)
    {
        // Truncates and doesn't clamp, so 0.5 gives 127; Unity clamps each channel to 0..1 and
        // rounds, giving 128.
        return new Color32 { r = (byte)(c.r * 255), g = (byte)(c.g * 255), b = (byte)(c.b * 255), a = (byte)(c.a * 255) };
    }

    public static Color32 Lerp(Color32 a, Color32 b, float t)
    {
        t = Mathf.Clamp01(t);
        return new Color32 { r = (byte)(a.r + (b.r - a.r) * t), g = (byte)(a.g + (b.g - a.g) * t), b = (byte)(a.b + (b.b - a.b) * t), a = (byte)(a.a + (b.a - a.a) * t) };
    }

    public override string ToString()
    {
        return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a);
    }
}

public struct UIVertex
{
    public Vector3 position;
    public Color32 color;
}

public class AddComponentMenu : Attribute
{
    public AddComponentMenu(string menuName) { }
}

public class SerializeField : Attribute { }

public class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max) { }
}

// The engine's part: scenes registered by index and name with what builds them, loads, frames.
public static class Engine
{
    internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    internal static List<GameObject> objects = new List<GameObject>();
    internal static Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
    internal static bool building;
    internal static int? pending;
    internal static AsyncOperation async;
    static List<IEnumerator> routines = new List<IEnumerator>();

    public static void Register(int index, string name, Action build)
    {
        scenes[index] = new KeyValuePair<string, Action>(name, build);
    }

    // Drops the scene's objects, coroutines and loads asked for, builds the new scene, then wakes its behaviours.
    public static void Load(int index)
    {
        foreach (GameObject o in objects)
        {
            // The old scene's objects are only flagged destroyed, with no OnDisable or OnDestroy
            // run, as Unity would call.
            o.destroyed = true;
            o.components.ForEach(c => c.destroyed = true);
        }
        objects.Clear();
        routines.Clear();
        async = null;
        pending = null;
        Application.loadedLevel = index;
        Application.loadedLevelName = scenes[index].Key;
        building = true;
        scenes[index].Value();
        building = false;
        foreach (MonoBehaviour m in Behaviours())
            m.Call("Awake");
    }

    // 1/30 s times the time scale: Start where not yet run, Update, coroutines, LateUpdate,
    // those waiting for the frame's end, then a pending level load.
    public static void Frame(params KeyCode[] keys)
    {
        Input.keys = keys;
        // Each frame is a fixed 1/30 s of game time times timeScale, where Unity measures real
        // time. At timeScale 0.1 a frame adds 1/300 s to Time.time.
        Time.deltaTime = Time.timeScale / 30;
        Time.time += Time.deltaTime;
        List<MonoBehaviour> live = Behaviours().Where(m => m.enabled && m.gameObject.activeInHierarchy).ToList();
        foreach (MonoBehaviour m in live.Where(m => !m.started))
        {
            m.started = true;
            m.Call("Start");
        }
        live.ForEach(m => m.Call("Update"));
        Step(false);
        live.ForEach(m => m.Call("LateUpdate"));
        Step(true);
        if (async != null && --async.frames == 0)
        {
            async.isDone = true;
            pending = async.level;
        }
        if (pending != null)
        {
            int level = pending.Value;
            pending = null;
            Load(level);
        }
    }

    internal static void Run(IEnumerator routine)
    {
        if (routine.MoveNext())
            routines.Add(routine);
    }

    static void Step(bool endOfFrame)
    {
        foreach (IEnumerator r in routines.ToList())
        {
            bool ready = r.Current is WaitForEndOfFrame ? endOfFrame : !endOfFrame && (!(r.Current is WaitForSeconds) || Time.time >= ((WaitForSeconds)r.Current).until);
            if (ready && !r.MoveNext())
                routines.Remove(r);
        }
    }

    static List<MonoBehaviour> Behaviours()
    {
        return objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
    }
}
