// A plain stand-in for the Unity engine: only the members that the scripts, the example and the
// tests call, computing real results.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 zero => default;
    public static Vector3 forward => new Vector3(0, 0, 1);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

    internal Quaternion inverse => new Quaternion(-x, -y, -z, w);

    internal static Quaternion Axis(Vector3 axis, float radians)
    {
        Vector3 v = axis * MathF.Sin(radians / 2);
        return new Quaternion(v.x, v.y, v.z, MathF.Cos(radians / 2));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * q.inverse;
        return new Vector3(r.x, r.y, r.z);
    }
}

// A rotation, then a translation, with no scale.
public struct Matrix4x4
{
    private Quaternion rotation;
    private Vector3 translation;

    internal Matrix4x4(Quaternion rotation, Vector3 translation) => (this.rotation, this.translation) = (rotation, translation);

    public Vector3 MultiplyPoint(Vector3 point) => rotation * point + translation;
}

public static class Time
{
    public static float deltaTime { get; internal set; }
    public static float unscaledDeltaTime { get; internal set; }
    public static float time { get; internal set; }
    public static float timeScale { get; set; } = 1f;
}

public class GameObject
{
    internal readonly List<Component> components = new();
    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;
    /// <summary>
    /// With no parents in this stub, activeInHierarchy is just activeSelf; Unity also checks every
    /// parent.
    /// </summary>
    public bool activeInHierarchy => activeSelf;

    public GameObject()
    {
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        if (activeSelf && !Engine.loading && component is MonoBehaviour behaviour)
        {
            behaviour.Activate(true);
        }
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public void SetActive(bool value)
    {
        if (activeSelf != value)
        {
            activeSelf = value;
            components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Activate(value));
        }
    }
}

public class Component
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation = new Quaternion(0, 0, 0, 1);
    public Matrix4x4 localToWorldMatrix => new Matrix4x4(rotation, position);
    public Matrix4x4 worldToLocalMatrix => new Matrix4x4(rotation.inverse, rotation.inverse * (Vector3.zero - position));

    public void LookAt(Transform target)
    {
        Vector3 d = target.position - position;
        float pitch = -MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z));
        rotation = Quaternion.Axis(new Vector3(0, 1, 0), MathF.Atan2(d.x, d.z)) * Quaternion.Axis(new Vector3(1, 0, 0), pitch);
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class Animator : Behaviour
{
}

public class MonoBehaviour : Behaviour
{
    private bool awoken;
    internal bool started;

    /// <summary>
    /// Marks the mesh at once; Unity's Destroy takes any Object and destroys it only after the
    /// current Update loop.
    /// </summary>
    public static void Destroy(Mesh mesh) => mesh.destroyed = true;

    // Scaled seconds; fires while the object is inactive too.
    public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

    internal void Activate(bool active)
    {
        if (active && !awoken)
        {
            awoken = true;
            Send("Awake");
        }
        if (enabled)
        {
            Send(active ? "OnEnable" : "OnDisable");
        }
    }

    internal void Send(string message) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
}

public class Camera : Behaviour
{
    public float fieldOfView = 60f;
    public float aspect = 16f / 9f;

    /// <summary>
    /// The first active object with an enabled camera, in creation order; Unity instead looks for a
    /// camera tagged MainCamera.
    /// </summary>
    public static Camera main => Engine.objects.Where(o => o.activeSelf).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

    public Vector3 ViewportToWorldPoint(Vector3 position)
    {
        float height = position.z * MathF.Tan(fieldOfView * MathF.PI / 360f);
        Vector3 local = new Vector3((2 * position.x - 1) * height * aspect, (2 * position.y - 1) * height, position.z);
        return transform.localToWorldMatrix.MultiplyPoint(local);
    }
}

public class Mesh
{
    public Vector3[] vertices = new Vector3[0];
    public Vector2[] uv = new Vector2[0];
    public int[] triangles = new int[0];
    internal bool destroyed;

    public void Clear() => (vertices, uv, triangles) = (new Vector3[0], new Vector2[0], new int[0]);
}

public class MeshFilter : Component
{
    /// <summary>
    /// A plain field that stays null until set; Unity's MeshFilter.mesh getter creates and assigns
    /// a new mesh when none is assigned.
    /// </summary>
    public Mesh mesh;
}

public class ParticleSystem : Component
{
    public float time;

    /// <summary>
    /// Only adds t to time and ignores withChildren; Unity fast-forwards the actual particles and,
    /// with withChildren, its child systems too.
    /// </summary>
    public void Simulate(float t, bool withChildren, bool restart) => time = (restart ? 0 : time) + t;
}

// The player loop, for the example and the tests.
public static class Engine
{
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new();
    internal static bool loading = true;

    // As when Unity loads a scene, Awake and OnEnable wait for its first frame.
    public static void NewScene()
    {
        objects.Clear();
        invokes.Clear();
        loading = true;
        Time.time = 0;
        Time.timeScale = 1f;
    }

    public static void Frame(float seconds)
    {
        if (loading)
        {
            loading = false;
            Behaviours(false).ForEach(b => b.Activate(true));
        }
        Time.unscaledDeltaTime = seconds;
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        foreach (MonoBehaviour behaviour in Behaviours(true).Where(b => !b.started))
        {
            behaviour.started = true;
            behaviour.Send("Start");
        }
        Behaviours(true).ForEach(b => b.Send("Update"));
        foreach (var call in invokes.Where(c => c.time <= Time.time).ToList())
        {
            invokes.Remove(call);
            call.target.Send(call.method);
        }
        Behaviours(true).ForEach(b => b.Send("LateUpdate"));
    }

    private static List<MonoBehaviour> Behaviours(bool enabledOnly) => objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled || !enabledOnly).ToList();
}
