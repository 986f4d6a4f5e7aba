// A plain stand-in for the Unity engine, which can't be had here: only the members that src/CLASSES calls, with Unity's
// names and meanings, and the host-side ones (marked "host") that example/ drives it with. No renderer, no gravity and
// no collision response.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public class Object
{
    internal static readonly List<GameObject> scene = new();

    public string name { get; set; }

    /// <summary>
    /// Unity destroys an object after the current frame's updates and also destroys components.
    /// Here a GameObject leaves the list at once, and anything else passed in stays.
    /// </summary>
    public static void Destroy(Object obj) => scene.Remove(obj as GameObject);

    public static T[] FindObjectsOfType<T>() where T : Object =>
        scene.SelectMany(gameObject => gameObject.components).OfType<T>().ToArray();
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    public int layer;
    public Transform transform { get; }

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        scene.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    // Calls the method of that name, public or not, on each component that has it.
    public void SendMessage(string methodName)
    {
        // Unity logs an error when no component has the method; here a missing method is passed
        // over silently.
        foreach (var component in components.ToArray())
            component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(component, null);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component { }

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
}

// No scale: the world values go through the parent chain.
public class Transform : Component
{
    public Transform parent; // host
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : parent.rotation.inverse * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : parent.rotation.inverse * value;
    }

    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
    internal N.Vector3 n => new(x, y, z);

    public static Vector3 up => new(0, 1, 0);
    public static Vector3 down => new(0, -1, 0);
    public static Vector3 right => new(1, 0, 0);
    public static Vector3 forward => new(0, 0, 1);

    public Vector3 normalized => n.Length() > 1e-5f ? new(N.Vector3.Normalize(n)) : default;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.n + b.n);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.n - b.n);
    public static Vector3 operator -(Vector3 a) => new(-a.n);
    public static Vector3 operator *(Vector3 a, float d) => new(a.n * d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).n.LengthSquared() < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new(N.Vector3.Lerp(a.n, b.n, Math.Clamp(t, 0, 1)));

    public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal)
    {
        var normal = planeNormal.n;
        if (normal.LengthSquared() < 1e-12f) return vector;
        return new(vector.n - normal * (N.Vector3.Dot(vector.n, normal) / normal.LengthSquared()));
    }

    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

// System.Numerics' CreateFromYawPitchRoll(y, x, z) is Unity's Euler(x, y, z), and its Transform(v, q) is q * v.
public struct Quaternion
{
    const float Deg = MathF.PI / 180;
    internal N.Quaternion q;

    internal Quaternion(N.Quaternion q) { this.q = q; }
    internal Quaternion inverse => new(N.Quaternion.Inverse(q));

    public static Quaternion identity => new(N.Quaternion.Identity);

    public static Quaternion Euler(float x, float y, float z) =>
        new(N.Quaternion.CreateFromYawPitchRoll(y * Deg, x * Deg, z * Deg));

    public static Quaternion AngleAxis(float angle, Vector3 axis) =>
        new(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.n), angle * Deg));

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);
    public static Vector3 operator *(Quaternion rotation, Vector3 point) => new(N.Vector3.Transform(point.n, rotation.q));

    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new(N.Quaternion.Lerp(a.q, b.q, Math.Clamp(t, 0, 1)));
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new(N.Quaternion.Slerp(a.q, b.q, Math.Clamp(t, 0, 1)));

    // Euler turns by z, then x, then y: x and y are read off the turned forward, z off the turned right and up.
    public Vector3 eulerAngles
    {
        get
        {
            var forward = N.Vector3.Transform(N.Vector3.UnitZ, q);
            var right = N.Vector3.Transform(N.Vector3.UnitX, q);
            var up = N.Vector3.Transform(N.Vector3.UnitY, q);
            float x = MathF.Atan2(-forward.Y, MathF.Sqrt(forward.X * forward.X + forward.Z * forward.Z));
            if (MathF.Abs(forward.Y) > 0.9999f) // straight up or down: y and z turn about one axis, so z is 0
                return new(Degrees(x), Degrees(MathF.Atan2(-right.Z, right.X)), 0);
            return new(Degrees(x), Degrees(MathF.Atan2(forward.X, forward.Z)), Degrees(MathF.Atan2(right.Y, up.Y)));
        }
    }

    static float Degrees(float radians)
    {
        float degrees = (radians / Deg % 360 + 360) % 360;
        return degrees > 359.999f ? 0 : degrees;
    }
}

public static class Mathf
{
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
}

public enum KeyCode { A, C, D, E, R, S, W, Z, Space, LeftShift, Mouse0, Mouse1 }

public static class Input
{
    static HashSet<KeyCode> held = new(), heldBefore = new();
    static float mouseX, mouseY;

    // host: the keys held and the mouse's movement during the next frame
    public static void SetFrame(IEnumerable<KeyCode> keys, float moveX, float moveY)
    {
        heldBefore = held;
        held = new(keys);
        (mouseX, mouseY) = (moveX, moveY);
    }

    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);
    public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && heldBefore.Contains(key);

    /// <summary>
    /// In Unity, Horizontal and Vertical also read the arrow keys and a joystick; here only D, A, W
    /// and S count.
    /// </summary>
    public static float GetAxisRaw(string axisName) => axisName switch
    {
        "Horizontal" => Held(KeyCode.D) - Held(KeyCode.A),
        "Vertical" => Held(KeyCode.W) - Held(KeyCode.S),
        "Mouse X" => mouseX,
        "Mouse Y" => mouseY,
        _ => throw new ArgumentException($"Input Axis {axisName} is not setup"),
    };

    static float Held(KeyCode key) => GetKey(key) ? 1 : 0;
}

public enum CursorLockMode { None, Locked }

public static class Cursor
{
    public static CursorLockMode lockState;
    public static bool visible = true;
}

public static class Time
{
    public static float time, deltaTime, fixedDeltaTime; // host
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void DrawRay(Vector3 start, Vector3 dir) { } // no renderer: nothing is drawn
}

public struct LayerMask
{
    int mask;
    public static implicit operator int(LayerMask layerMask) => layerMask.mask;
    public static implicit operator LayerMask(int mask) => new() { mask = mask };
}

// A box of this size, centred on its transform and turned with its rotation.
public class BoxCollider : Component
{
    public Vector3 size = new(1, 1, 1);

    internal N.Vector3 half => size.n / 2;
    internal N.Vector3 Local(Vector3 point) => (transform.rotation.inverse * (point - transform.position)).n;
}

public struct RaycastHit
{
    public Transform transform;
    public Rigidbody rigidbody;
    public Vector3 normal;
}

public static class Physics
{
    // The nearest box that the ray enters within maxDistance; boxes that hold the origin are passed over.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = default;
        float nearest = maxDistance;
        foreach (var box in Object.FindObjectsOfType<BoxCollider>())
        {
            N.Vector3 start = box.Local(origin), way = (box.transform.rotation.inverse * direction.normalized).n, half = box.half;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int face = 0;
            for (int axis = 0; axis < 3; axis++)
            {
                float near = (-half[axis] - start[axis]) / way[axis], far = (half[axis] - start[axis]) / way[axis];
                if (MathF.Min(near, far) > enter) (enter, face) = (MathF.Min(near, far), axis);
                exit = MathF.Min(exit, MathF.Max(near, far));
            }
            if (enter < 0 || enter > exit || enter > nearest) continue;
            var normal = N.Vector3.Zero;
            normal[face] = -MathF.Sign(way[face]);
            nearest = enter;
            hitInfo = new RaycastHit
            {
                transform = box.transform,
                rigidbody = box.GetComponent<Rigidbody>(),
                normal = box.transform.rotation * new Vector3(normal),
            };
        }
        return hitInfo.transform != null;
    }

    public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
        Object.FindObjectsOfType<BoxCollider>().Any(box => (layerMask & 1 << box.gameObject.layer) != 0
            && box.Local(position) is var centre && N.Vector3.Distance(N.Vector3.Clamp(centre, -box.half, box.half), centre) <= radius);

    // Each rigidbody is slowed by its drag and moves by its velocity.
    public static void Simulate(float step)
    {
        foreach (var body in Object.FindObjectsOfType<Rigidbody>())
        {
            body.velocity *= 1 / (1 + body.drag * step);
            body.transform.position += body.velocity * step;
        }
    }
}

public enum ForceMode { Force, Acceleration, Impulse }

public class Rigidbody : Component
{
    public Vector3 velocity;
    public float drag, mass = 1;

    // Force and Acceleration act over one physics step; an Impulse at once.
    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += mode switch
    {
        ForceMode.Force => force * (Time.fixedDeltaTime / mass),
        ForceMode.Acceleration => force * Time.fixedDeltaTime,
        _ => force * (1 / mass),
    };
}

public class Animator : Component
{
    static readonly Dictionary<int, string> names = new();
    public readonly Dictionary<string, bool> bools = new(); // host: the bool parameters, read by name
    readonly HashSet<string> triggers = new();

    /// <summary>
    /// Unity's hash of a name is the same in every run, but string.GetHashCode can differ between
    /// runs, so these ids hold only within one process.
    /// </summary>
    public static int StringToHash(string name)
    {
        names[name.GetHashCode()] = name;
        return name.GetHashCode();
    }

    /// <summary>
    /// An id that never went through StringToHash throws KeyNotFoundException here, where Unity
    /// only warns that the parameter does not exist.
    /// </summary>
    public void SetTrigger(int id) => triggers.Add(names[id]);
    public void SetBool(int id, bool value) => bools[names[id]] = value;
    public bool GetBool(int id) => bools.GetValueOrDefault(names[id]);

    // host: whether the trigger was set, clearing it as the animation that it starts does
    public bool ConsumeTrigger(string name) => triggers.Remove(name);
}

public class MeshRenderer : Component
{
    public bool enabled = true;
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public class SerializeField : Attribute { }

public class CreateAssetMenuAttribute : Attribute
{
    public string fileName, menuName;
}
