// A plain stand-in for the Unity engine, written for the scripts in src/: it is not Unity.
// It holds only the members those scripts call, under Unity's names, and the Engine class
// through which a host runs the frames. Gravity, collision solving and rendering are not
// rebuilt: the host reports contacts and triggers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;

    // Puts a copy of the object, with copies of its components, into the world.
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        // Rotation is ignored and child objects are not copied, while Unity applies the rotation
        // and clones the whole hierarchy; a component passed as the original fails here, though
        // Unity accepts it.
        GameObject source = original as GameObject;
        GameObject copy = new GameObject(source.name + "(Clone)");
        copy.tag = source.tag;
        copy.transform.position = position;
        copy.transform.localScale = source.transform.localScale;
        // Transform comes first, and the copy has its own.
        foreach (Component component in source.components.Skip(1))
        {
            copy.components.Add(component.CopyTo(copy));
        }
        return copy as T;
    }

    // Takes the object out of the world t seconds from now.
    public static void Destroy(Object obj, float t = 0f)
    {
        // Only GameObjects can be destroyed here, while Unity also destroys a single component.
        Engine.destroys.Add(((GameObject)obj, Time.time + t));
    }
}

public class GameObject : Object
{
    /// <summary>
    /// Any string is taken as a tag here, while Unity throws for a tag that is not defined in its
    /// settings.
    /// </summary>
    public string tag = "Untagged";
    public Transform transform;
    internal List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T();
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    public T GetComponent<T>()
    {
        return components.OfType<T>().FirstOrDefault();
    }

    // The object itself first, then its children.
    public T GetComponentInChildren<T>()
    {
        return Tree().OfType<T>().FirstOrDefault();
    }

    IEnumerable<Component> Tree()
    {
        return components.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
    }

    public bool CompareTag(string tag)
    {
        return this.tag == tag;
    }

    // Calls the named method, private ones too, on every script of the object.
    public void SendMessage(string methodName, object value = null)
    {
        // A message that no script receives is silently ignored here, while Unity's default
        // options log an error for it.
        foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
        {
            Engine.Call(behaviour, methodName, value);
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    public bool CompareTag(string tag) => gameObject.CompareTag(tag);

    internal Component CopyTo(GameObject owner)
    {
        Component copy = (Component)MemberwiseClone();
        copy.gameObject = owner;
        return copy;
    }
}

public class Transform : Component
{
    public Vector3 position;
    public Vector3 localScale = new Vector3(1, 1, 1);
    internal List<Transform> children = new List<Transform>();

    public void SetParent(Transform parent)
    {
        // The child is only added to the new parent's list, while Unity also takes it off any
        // earlier parent.
        parent.children.Add(this);
    }
}

public class MonoBehaviour : Component
{
    // Runs the coroutine up to its first yield; the engine resumes it in later frames.
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        Engine.Resume(routine);
        return new Coroutine();
    }
}

public class Coroutine
{
}

public class WaitForSeconds
{
    internal float seconds;

    public WaitForSeconds(float seconds)
    {
        this.seconds = seconds;
    }
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
}

public class Collider2D : Component
{
}

public class Renderer : Component
{
    public bool enabled = true;
}

public class SpriteRenderer : Renderer
{
}

public class Animator : Component
{
    Dictionary<string, float> floats = new Dictionary<string, float>();
    Dictionary<string, bool> bools = new Dictionary<string, bool>();

    public void SetFloat(string name, float value) => floats[name] = value;
    public float GetFloat(string name) => floats.GetValueOrDefault(name);
    public void SetBool(string name, bool value) => bools[name] = value;
    public bool GetBool(string name) => bools.GetValueOrDefault(name);
}

public class Collision2D
{
    public Collider2D collider;
    public ContactPoint2D[] contacts;

    public Collision2D(Collider2D collider, params ContactPoint2D[] contacts)
    {
        this.collider = collider;
        this.contacts = contacts;
    }
}

public struct ContactPoint2D
{
    public Vector2 normal { get; }

    public ContactPoint2D(Vector2 normal)
    {
        this.normal = normal;
    }
}

// The engine's frame, as Unity runs it, at a fixed 60 frames a second.
public static class Engine
{
    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<(GameObject obj, float time)> destroys = new List<(GameObject, float)>();
    static List<(IEnumerator routine, int frame, float time)> routines = new List<(IEnumerator, int, float)>();
    static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
    static int frame;

    public static IReadOnlyList<GameObject> Objects => objects;

    // Empties the world and the input, as loading a new scene does.
    public static void Reset()
    {
        objects.Clear();
        destroys.Clear();
        routines.Clear();
        started.Clear();
        Input.Reset();
    }

    public static void Frame()
    {
        Time.time = ++frame / 60f;
        MonoBehaviour[] live = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();
        foreach (MonoBehaviour behaviour in live.Where(b => started.Add(b)))
        {
            Call(behaviour, "Start", null);
        }
        foreach (MonoBehaviour behaviour in live)
        {
            Call(behaviour, "Update", null);
        }
        var due = routines.FindAll(r => frame > r.frame && Time.time >= r.time);
        routines.RemoveAll(due.Contains);
        due.ForEach(r => Resume(r.routine));
        foreach (GameObject obj in objects)
        {
            foreach (Rigidbody2D body in obj.components.OfType<Rigidbody2D>())
            {
                obj.transform.position += new Vector3(body.velocity.x / 60f, body.velocity.y / 60f, 0);
            }
        }
        foreach (var destroy in destroys.FindAll(d => Time.time >= d.time))
        {
            destroys.Remove(destroy);
            objects.Remove(destroy.obj);
        }
        Input.EndFrame();
    }

    // A WaitForSeconds holds the coroutine that long; anything else holds it one frame.
    internal static void Resume(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            // A yielded Coroutine or IEnumerator is not waited on here, unlike Unity, which
            // resumes the caller only when that one finishes.
            routines.Add((routine, frame, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f)));
        }
    }

    internal static void Call(object target, string methodName, object value)
    {
        MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
    }
}

public static class Input
{
    static HashSet<KeyCode> held = new HashSet<KeyCode>();
    static HashSet<KeyCode> down = new HashSet<KeyCode>();
    static bool mouseDown;
    static bool mouseUp;
    static Touch[] touches = new Touch[0];

    public static Vector3 mousePosition { get; private set; }
    public static int touchCount => touches.Length;

    public static Touch GetTouch(int index) => touches[index];
    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    /// <summary>
    /// Only button 0 exists here, while Unity also reports the right and middle buttons.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
    public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

    // As Unity's default input setup maps the keys: A -1, D +1; S -1, W +1.
    public static float GetAxisRaw(string axisName)
    {
        if (axisName == "Horizontal")
        {
            return Axis(KeyCode.A, KeyCode.D);
        }
        if (axisName == "Vertical")
        {
            return Axis(KeyCode.S, KeyCode.W);
        }
        throw new ArgumentException("Input Axis " + axisName + " is not setup.");
    }

    static float Axis(KeyCode negative, KeyCode positive)
    {
        return (held.Contains(positive) ? 1 : 0) - (held.Contains(negative) ? 1 : 0);
    }

    // The host's side: what it sets holds for the coming frame.
    public static void SetKey(KeyCode key, bool pressed)
    {
        if (pressed && held.Add(key))
        {
            down.Add(key);
        }
        if (!pressed)
        {
            held.Remove(key);
        }
    }

    public static void SetMouseButton(bool pressed, Vector3 position)
    {
        mousePosition = position;
        mouseDown = pressed;
        mouseUp = !pressed;
    }

    public static void SetTouches(params Touch[] current)
    {
        touches = current;
    }

    internal static void EndFrame()
    {
        down.Clear();
        mouseDown = false;
        mouseUp = false;
        touches = new Touch[0];
    }

    internal static void Reset()
    {
        EndFrame();
        held.Clear();
    }
}

public enum KeyCode
{
    A, D, I, S, W, Space
}

public enum TouchPhase
{
    Began, Ended
}

public struct Touch
{
    public TouchPhase phase;
    public Vector2 position;
}

public static class Time
{
    public static float time { get; internal set; }
}

public static class Application
{
    /// <summary>
    /// Setting this has no effect here, since each frame always advances time by 1/60 of a second,
    /// while Unity paces its frames by it.
    /// </summary>
    public static int targetFrameRate;
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
}

public static class Random
{
    static System.Random source = new System.Random();

    // The maximum is left out.
    public static int Range(int minInclusive, int maxExclusive) => source.Next(minInclusive, maxExclusive);

    // Both ends can come out.
    public static float Range(float minInclusive, float maxInclusive)
    {
        return minInclusive + (maxInclusive - minInclusive) * source.Next(0x1000001) / 0x1000000;
    }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine(message);
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header)
    {
    }
}

public struct Quaternion
{
    public float x, y, z, w;

    public static Quaternion identity => new Quaternion { w = 1 };
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 right => new Vector2(1, 0);
    public static Vector2 left => new Vector2(-1, 0);
    public static Vector2 up => new Vector2(0, 1);
    public static Vector2 zero => new Vector2(0, 0);

    public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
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

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
}
