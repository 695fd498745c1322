// Stand-in for the Unity engine: what the scripts call, and what the example needs to run them
// ("For the example"). Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;

    public static implicit operator bool(Object o) => o is not null && !o.destroyed && (o is not Component c || c.gameObject);

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
        // Only a GameObject can be copied here; any other Object makes the cast throw. Its
        // components are shallow copies, so their references still point at the original's
        // objects, unlike Unity, which copies any Object and points references within the copy at
        // the copy.
        var source = (GameObject)original;
        var copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
        (copy.transform.position, copy.transform.rotation) = (position, rotation);
        foreach (var c in source.components.Skip(1))
            copy.Add((Component)c.MemberwiseClone());
        return copy;
    }

    /// <summary>
    /// Destruction takes effect at once here. Unity instead finishes it after the current Update
    /// loop.
    /// </summary>
    public static void Destroy(Object o)
    {
        if (o is Component c)
            c.gameObject.components.Remove(c);
        GameObject.scene.Remove(o as GameObject);
        o.destroyed = true;
    }

    public static T FindObjectOfType<T>() where T : Object => All(true).OfType<T>().FirstOrDefault();
    /// <summary>
    /// A Component argument throws here, unlike Unity, which keeps that component's GameObject.
    /// </summary>
    public static void DontDestroyOnLoad(Object o) => ((GameObject)o).kept = true;

    internal static List<Object> All(bool activeOnly) =>
        GameObject.scene.Where(g => g.activeSelf || !activeOnly).SelectMany(g => g.components.Prepend<Object>(g)).ToList();
}

public class GameObject : Object
{
    internal static readonly List<GameObject> scene = new();
    internal readonly List<Component> components = new();
    internal bool kept;
    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;

    public GameObject(string name)
    {
        this.name = name;
        Add(new Transform());
        scene.Add(this);
    }

    public Transform transform => (Transform)components[0];
    public void SetActive(bool value) => activeSelf = value;
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type) => Add((Component)Activator.CreateInstance(type));
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    internal Component Add(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        (component as MonoBehaviour)?.Call("Awake");
        return component;
    }

    public static GameObject Find(string name) => scene.Find(g => g.activeSelf && g.name == name);
    public static GameObject[] FindGameObjectsWithTag(string tag) => scene.FindAll(g => g.activeSelf && g.tag == tag).ToArray();
    public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component { public bool enabled = true; }

public class MonoBehaviour : Behaviour
{
    internal bool started;
    List<(IEnumerator routine, float resumeAt)> routines;

    public void StartCoroutine(string methodName) => Resume((IEnumerator)Call(methodName));

    void Resume(IEnumerator routine)
    {
        if (routine.MoveNext())
            (routines ??= new()).Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
    }

    internal void StepCoroutines()
    {
        var due = routines?.FindAll(r => Time.time >= r.resumeAt) ?? new();
        routines?.RemoveAll(due.Contains);
        due.ForEach(r => Resume(r.routine));
    }

    internal object Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?
        .Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
}

public class WaitForSeconds(float seconds) { internal readonly float seconds = seconds; }

public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation;

    public Vector3 eulerAngles
    {
        get => rotation.angles;
        set => rotation.angles = new Vector3(Mathf.Repeat(value.x, 360), Mathf.Repeat(value.y, 360), Mathf.Repeat(value.z, 360));
    }

    public void LookAt(Transform target)
    {
        var d = target.position - position;
        eulerAngles = new Vector3(-MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)), MathF.Atan2(d.x, d.z), 0) * (180 / MathF.PI);
    }
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public override string ToString() => FormattableString.Invariant($"({x:0.0}, {y:0.0}, {z:0.0})");
}

public struct Vector2 { public Vector2(float x, float y) { } }

public struct Rect { public Rect(float x, float y, float width, float height) { } }

// Euler angles: roll about z, then pitch about x, then yaw about y.
public struct Quaternion
{
    internal Vector3 angles;

    public static Quaternion Euler(float x, float y, float z) => new Quaternion { angles = new Vector3(x, y, z) };
    public static Vector3 operator *(Quaternion q, Vector3 v) => Turn(Turn(Turn(v, q.angles.z, 0, 1), q.angles.x, 1, 2), q.angles.y, 2, 0);
    internal Vector3 Undo(Vector3 v) => Turn(Turn(Turn(v, -angles.y, 2, 0), -angles.x, 1, 2), -angles.z, 0, 1);

    // Turns v in the plane of axes a and b, from a toward b.
    static Vector3 Turn(Vector3 v, float degrees, int a, int b)
    {
        float[] c = { v.x, v.y, v.z };
        var (s, k) = MathF.SinCos(degrees * MathF.PI / 180);
        (c[a], c[b]) = (c[a] * k - c[b] * s, c[a] * s + c[b] * k);
        return new Vector3(c[0], c[1], c[2]);
    }
}

public static class Mathf
{
    public static float Repeat(float t, float length) => t - MathF.Floor(t / length) * length;
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    public static float LerpAngle(float a, float b, float t) => Lerp(a, a + Repeat(b - a + 180, 360) - 180, t);
}

public static class Time { public static float deltaTime, time; }

public static class Debug { public static void Log(object message) => Console.WriteLine(message); }

public static class PlayerPrefs
{
    static readonly Dictionary<string, object> prefs = new();
    public static string GetString(string key) => (string)prefs.GetValueOrDefault(key, "");
    public static void SetString(string key, string value) => prefs[key] = value;
    public static int GetInt(string key) => (int)prefs.GetValueOrDefault(key, 0);
    public static void SetInt(string key, int value) => prefs[key] = value;
}

public static class Resources
{
    static readonly Dictionary<string, Object> assets = new();

    public static Object Load(string path) => assets.GetValueOrDefault(path);

    // For the example: a prefab, out of the scene.
    public static void Store(string path, GameObject prefab) => GameObject.scene.Remove((GameObject)(assets[path] = prefab));

    /// <summary>
    /// Stored prefabs are out of the scene and are not returned, unlike Unity, which also returns
    /// loaded assets and prefabs.
    /// </summary>
    public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.All(false).OfType<T>().ToArray();
}

public static class Application
{
    // Build indices, in the order the levels are first loaded.
    static readonly List<string> levels = new();
    static string next;
    // For the example: builds the named level's objects.
    public static Action<string> sceneLoader;

    public static int loadedLevel { get; private set; }
    public static void LoadLevel(string name) => next = name;
    public static void LoadLevel(int index) => next = levels[index];

    // For the example: a frame, then the load asked for.
    public static void RunFrame(float deltaTime)
    {
        Time.time += Time.deltaTime = deltaTime;
        Each(false, b => { b.started = true; b.Call("Start"); });
        Each(true, b => b.Call("Update"));
        Each(true, b => b.StepCoroutines());
        Each(true, b => b.Call("LateUpdate"));
        if (next == null)
            return;
        GameObject.scene.FindAll(g => !g.kept).ForEach(Object.Destroy);
        if (!levels.Contains(next))
            levels.Add(next);
        (loadedLevel, next) = (levels.IndexOf(next), null);
        sceneLoader(levels[loadedLevel]);
    }

    // A behaviour made in a frame starts in the next, before its first Update.
    static void Each(bool started, Action<MonoBehaviour> phase)
    {
        foreach (var b in Object.All(true).OfType<MonoBehaviour>())
            if (b && b.enabled && b.gameObject.activeSelf && b.started == started)
                phase(b);
    }

    // For the tests: every object goes.
    public static void Quit()
    {
        GameObject.scene.ToList().ForEach(Object.Destroy);
        next = null;
    }
}

public class Camera : Behaviour
{
    const float width = 1280, height = 720, fieldOfView = 60;

    public static Camera main => Object.All(true).OfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

    // Pixels from the bottom left, and the depth.
    public Vector3 WorldToScreenPoint(Vector3 point)
    {
        // Screen size and field of view are fixed here at 1280×720 and 60 degrees. Unity uses the
        // screen and the camera's own settings.
        var p = transform.rotation.Undo(point - transform.position);
        float f = height / 2 / MathF.Tan(fieldOfView / 2 * MathF.PI / 180);
        return new Vector3(width / 2 + f * p.x / p.z, height / 2 + f * p.y / p.z, p.z);
    }
}

public class Texture2D : Object { }

public class Sprite : Object { public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new(); }

public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

public class SerializeField : Attribute { }

// Signs in the account that the example names, and fails with none.
public class LocalUser
{
    public string account, userName = "";
    public bool authenticated;
    public Texture2D image = new();

    public void Authenticate(Action<bool> callback)
    {
        authenticated = !string.IsNullOrEmpty(account);
        userName = authenticated ? account : userName;
        callback(authenticated);
    }
}

public static class Social { public static LocalUser localUser = new(); }
