// Stand-in for the Unity engine's core (UnityEngine): not the engine, only the members that the scripts, the
// example and the tests call, and a small frame loop (Host) that does what the engine's player would do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine;

// The engine's player: frames, coroutines, InvokeRepeating, deferred Destroy and scene loading.
public static class Host
{
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<GameObject> destroyed = new();
    internal static readonly List<Coroutine> coroutines = new();
    internal static int? sceneToLoad;
    public static Action<int> buildScene;

    public static void Load(int scene)
    {
        foreach (var o in objects) o.destroyed = true;
        objects.Clear();
        coroutines.Clear();
        buildScene(scene);
    }

    public static void Frame()
    {
        var running = coroutines.ToList();
        foreach (var b in objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.isActiveAndEnabled).ToList())
        {
            if (!b.started)
            {
                b.started = true;
                b.Call("Start");
            }
            b.Call("Update");
        }
        foreach (var c in running)
        {
            // A coroutine whose object is inactive is only paused here and resumes when the object
            // is shown again; Unity stops an object's coroutines when it is deactivated.
            if (c.owner.isActiveAndEnabled && c.Ready) c.Step();
        }
        coroutines.RemoveAll(c => c.done || c.owner.gameObject.destroyed);
        foreach (var g in destroyed)
        {
            g.transform.SetParent(null);
            Kill(g);
        }
        destroyed.Clear();
        Time.time += Time.deltaTime;
        if (sceneToLoad is int scene)
        {
            sceneToLoad = null;
            Load(scene);
        }
    }

    // Runs frames until no coroutine waits on a request, then one more so that a loaded scene starts.
    public static void Settle()
    {
        do
        {
            foreach (var c in coroutines.ToList()) (c.wait as AsyncOperation)?.task.Wait();
            Frame();
        } while (coroutines.Any(c => c.wait is AsyncOperation));
        Frame();
    }

    static void Kill(GameObject g)
    {
        g.destroyed = true;
        objects.Remove(g);
        foreach (Transform child in g.transform) Kill(child.gameObject);
    }
}

public sealed class Coroutine
{
    internal readonly MonoBehaviour owner;
    readonly IEnumerator routine;
    internal object wait;
    internal bool done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        this.owner = owner;
        this.routine = routine;
    }

    internal bool Ready => wait switch
    {
        WaitForSeconds w => Time.time >= w.until,
        AsyncOperation op => op.isDone,
        _ => true,
    };

    internal void Step()
    {
        done = !routine.MoveNext();
        wait = done ? null : routine.Current;
    }
}

public sealed class WaitForSeconds
{
    internal readonly float until;
    public WaitForSeconds(float seconds) => until = Time.time + seconds;
}

public class AsyncOperation
{
    internal Task task;
    public bool isDone => task.IsCompleted;
}

public class Object
{
    public string name;

    /// <summary>
    /// Only a GameObject can be destroyed here: a component fails the cast, where Unity would
    /// remove just that component.
    /// </summary>
    public static void Destroy(Object obj) => Host.destroyed.Add((GameObject)obj);

    public static T Instantiate<T>(T original, Transform parent) where T : Component
    {
        // The copy keeps the original's name, and its behaviours keep every field, including
        // whether Start has run; Unity's Instantiate adds (Clone) to the name and runs Start on
        // the copy.
        var copy = original.gameObject.Copy(parent);
        return (T)copy.components[original.gameObject.components.IndexOf(original)];
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool destroyed;
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public Transform transform => (Transform)components[0];

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        Host.objects.Add(this);
        // Every object gets a RectTransform here; Unity gives a new object a plain Transform
        // unless one of its components needs a RectTransform.
        Attach(new RectTransform());
        foreach (var type in components) Attach((Component)Activator.CreateInstance(type));
    }

    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

    Component Attach(Component c)
    {
        c.gameObject = this;
        components.Add(c);
        return c;
    }

    internal GameObject Copy(Transform parent)
    {
        var copy = new GameObject(name) { activeSelf = activeSelf };
        copy.components.Clear();
        foreach (var c in components) copy.Attach(c.Copy());
        copy.transform.SetParent(parent);
        foreach (Transform child in transform) child.gameObject.Copy(copy.transform);
        return copy;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    internal virtual Component Copy() => (Component)MemberwiseClone();
}

public class Transform : Component, IEnumerable
{
    List<Transform> children = new();
    public Transform parent { get; private set; }
    public Vector3 position;
    public Vector3 localScale = new(1, 1, 1);

    public Transform GetChild(int index) => children[index];
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

    public void SetParent(Transform p)
    {
        parent?.children.Remove(this);
        parent = p;
        p?.children.Add(this);
    }

    internal override Component Copy()
    {
        var t = (Transform)base.Copy();
        t.children = new();
        t.parent = null;
        return t;
    }
}

public class RectTransform : Transform
{
    public Vector2 anchoredPosition;
    public Vector2 sizeDelta;
}

public class MonoBehaviour : Component
{
    internal bool started;
    public bool isActiveAndEnabled => !gameObject.destroyed && gameObject.activeInHierarchy;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var c = new Coroutine(this, routine);
        Host.coroutines.Add(c);
        c.Step();
        return c;
    }

    public void InvokeRepeating(string methodName, float time, float repeatRate) => StartCoroutine(Repeat(methodName, time, repeatRate));

    IEnumerator Repeat(string method, float time, float rate)
    {
        for (float next = Time.time + time; ; next += rate)
        {
            while (Time.time < next) yield return null;
            Call(method);
        }
    }

    internal void Call(string method) =>
        GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
}

public class Camera : Component
{
    public float orthographicSize;
    /// <summary>
    /// Any camera on an active object counts here; Unity's Camera.main takes an enabled camera
    /// tagged MainCamera.
    /// </summary>
    public static Camera main => Host.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
}

public class AudioClip : Object
{
    public float length { get; set; }
}

public static class AudioSource
{
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position) =>
        Debug.Log($"(no audio device) would play {clip.name} at {position}");
}

public sealed class ExecuteInEditMode : Attribute { }

public sealed class RequireComponent : Attribute
{
    public RequireComponent(Type requiredComponent) { }
}

public record struct Vector2(float x, float y);
public record struct Vector3(float x, float y, float z);

public record struct Color(float r, float g, float b, float a)
{
    public static Color white => new(1, 1, 1, 1);
    public static Color yellow => new(1, 0.92156863f, 0.015686275f, 1);
}

public record struct Color32(byte r, byte g, byte b, byte a)
{
    public static implicit operator Color(Color32 c) => new(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
}

public static class Mathf
{
    public static int RoundToInt(float f) => (int)Math.Round(f);
}

public static class Time
{
    public static float time { get; internal set; }
    /// <summary>
    /// Fixed here, so each Frame adds 0.02 s to Time.time whatever the real time taken; Unity's
    /// deltaTime is the measured frame time.
    /// </summary>
    public static float deltaTime => 0.02f;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class PlayerPrefs
{
    /// <summary>
    /// Values live only in this process's memory, and Save keeps nothing; Unity's PlayerPrefs
    /// persist between runs.
    /// </summary>
    static readonly Dictionary<string, string> values = new();
    public static string GetString(string key) => values.TryGetValue(key, out var value) ? value : "";
    public static void SetString(string key, string value) => values[key] = value;
    public static void Save() { }
    public static void DeleteAll() => values.Clear();
}

public static class Screen
{
    public static int width { get; private set; } = 1024;
    public static int height { get; private set; } = 768;
    public static bool fullScreen { get; private set; }

    public static void SetResolution(int width, int height, bool fullscreen)
    {
        Screen.width = width;
        Screen.height = height;
        fullScreen = fullscreen;
    }
}

public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

public static class Application
{
    public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    public static event Action quitting;
    public static void Quit() => quitting?.Invoke();
}

public static class JsonUtility
{
    static readonly JsonSerializerOptions options = new() { IncludeFields = true };
    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
}

public class WWWForm
{
    internal readonly List<KeyValuePair<string, string>> fields = new();
    public void AddField(string fieldName, string value) => fields.Add(new(fieldName, value));
}
