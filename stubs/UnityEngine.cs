// Stand-in for the Unity engine (UnityEngine): plain objects, a transform hierarchy and blank assets,
// with only the members that the plug-in and its host code call. Nothing is rendered or animated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
namespace UnityEngine;

public class Object
{
    private static readonly List<Object> live = new();
    private static readonly List<GameObject> destroyQueue = new();
    private string objectName = "";
    public Object()
    {
        live.Add(this);
    }
    public virtual string name { get => objectName; set => objectName = value; }
    /// <summary>
    /// Copies the original's GameObject with its components and children under parent, and hands back
    /// the copy's counterpart of original.
    /// </summary>
    public static T Instantiate<T>(T original, Transform parent) where T : Component
    {
        var copy = original.gameObject.Copy();
        copy.transform.parent = parent;
        copy.name = original.name + "(Clone)";
        return (T)copy.Components[original.gameObject.Components.IndexOf(original)];
    }
    /// <summary>
    /// As in the engine, the object goes at the end of the frame: see EndFrame.
    /// </summary>
    public static void Destroy(GameObject obj)
    {
        if (!destroyQueue.Contains(obj))
        {
            destroyQueue.Add(obj);
        }
    }
    /// <summary>
    /// Ends a frame for the host: the objects passed to Destroy leave the hierarchy, and their
    /// behaviours' OnDestroy runs.
    /// </summary>
    public static void EndFrame()
    {
        var queued = destroyQueue.ToArray();
        destroyQueue.Clear();
        foreach (var obj in queued)
        {
            obj.transform.parent = null;
            foreach (var transform in obj.transform.GetComponentsInChildren<Transform>(true))
            {
                live.Remove(transform.gameObject);
                foreach (var component in transform.gameObject.Components)
                {
                    live.Remove(component);
                    if (component is MonoBehaviour)
                    {
                        Message(component, "OnDestroy");
                    }
                }
            }
        }
    }
    internal static void Message(Component component, string method)
    {
        component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
    }
    internal static IEnumerable<T> Live<T>() => live.OfType<T>();
    internal void Register()
    {
        live.Add(this);
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> Components = new();
    private bool activeSelf = true;
    public GameObject(string name) : this(name, new Transform())
    {
    }
    private GameObject(string name, Component transform)
    {
        this.name = name;
        Attach(transform);
    }
    public Transform transform => (Transform)Components[0];
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value)
    {
        activeSelf = value;
    }
    /// <summary>
    /// Runs the new behaviour's Awake, as the engine does.
    /// </summary>
    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T();
        Attach(component);
        if (component is MonoBehaviour)
        {
            Message(component, "Awake");
        }
        return component;
    }
    public T? GetComponent<T>() where T : class => Components.OfType<T>().FirstOrDefault();
    public T? GetComponentInChildren<T>() where T : class
    {
        return transform.GetComponentsInChildren<T>(false).FirstOrDefault();
    }
    internal GameObject Copy()
    {
        var copy = new GameObject(name, transform.Copy()) { activeSelf = activeSelf };
        foreach (var component in Components.Skip(1))
        {
            copy.Attach(component.Copy());
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.Copy().transform.parent = copy.transform;
        }
        return copy;
    }
    private void Attach(Component component)
    {
        component.gameObject = this;
        Components.Add(component);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; } = null!;
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T? GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    internal virtual Component Copy()
    {
        var copy = (Component)MemberwiseClone();
        copy.Register();
        return copy;
    }
}

public class MonoBehaviour : Component
{
}

public class Transform : Component
{
    private readonly List<Transform> children = new();
    private Transform? parentTransform;
    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
    public Transform? parent
    {
        get => parentTransform;
        set
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;
    public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
    public Vector3 position => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
    /// <summary>
    /// Follows a "a/b" path through the children's names; null where a name is not found.
    /// </summary>
    public Transform? Find(string path)
    {
        Transform? current = this;
        foreach (var part in path.Split('/'))
        {
            current = current?.children.FirstOrDefault(c => c.name == part);
        }
        return current;
    }
    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
        var found = new List<T>();
        Collect(found, includeInactive);
        return found.ToArray();
    }
    private void Collect<T>(List<T> found, bool includeInactive)
    {
        if (!includeInactive && !gameObject.activeInHierarchy)
        {
            return;
        }
        found.AddRange(gameObject.Components.OfType<T>());
        foreach (var child in children)
        {
            child.Collect(found, includeInactive);
        }
    }
    internal override Component Copy()
    {
        return new Transform { localPosition = localPosition, localRotation = localRotation, localScale = localScale };
    }
}

public class Mesh : Object
{
}

public class Material : Object
{
}

public class MeshFilter : Component
{
    public Mesh? sharedMesh { get; set; }
}

public class Renderer : Component
{
    private Material?[] materialList = Array.Empty<Material?>();
    /// <summary>
    /// Hands out a copy, as the engine does: an edit counts only once the array is assigned back.
    /// </summary>
    public Material?[] sharedMaterials { get => (Material?[])materialList.Clone(); set => materialList = (Material?[])value.Clone(); }
}

public class MeshRenderer : Renderer
{
}

public class SkinnedMeshRenderer : Renderer
{
    public Mesh? sharedMesh { get; set; }
    public Transform?[] bones { get; set; } = Array.Empty<Transform?>();
    public Transform? rootBone { get; set; }
}

/// <summary>
/// Keeps the name of the state last played, which is what the host shows.
/// </summary>
public class Animator : Component
{
    public string? currentState { get; private set; }
    public void Play(string stateName)
    {
        currentState = stateName;
    }
}

public struct Vector3
{
    public float x;
    public float y;
    public float z;
    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
    public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public override string ToString() => $"({x:F3}, {y:F3}, {z:F3})";
}

public struct Quaternion
{
    public float x;
    public float y;
    public float z;
    public float w;
    public Quaternion(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }
    public static Quaternion identity => new(0f, 0f, 0f, 1f);
    /// <summary>
    /// Degrees, applied about z, then x, then y.
    /// </summary>
    public static Quaternion Euler(float x, float y, float z)
    {
        return Axis(0f, 1f, 0f, y) * Axis(1f, 0f, 0f, x) * Axis(0f, 0f, 1f, z);
    }
    private static Quaternion Axis(float ax, float ay, float az, float degrees)
    {
        var half = degrees * MathF.PI / 360f;
        var s = MathF.Sin(half);
        return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(half));
    }
    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
        return new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }
    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var r = q * new Quaternion(v.x, v.y, v.z, 0f) * new Quaternion(-q.x, -q.y, -q.z, q.w);
        return new Vector3(r.x, r.y, r.z);
    }
    public override string ToString() => $"({x:F3}, {y:F3}, {z:F3}, {w:F3})";
}

public static class Random
{
    private static readonly System.Random source = new();
    public static float Range(float minInclusive, float maxInclusive)
    {
        return minInclusive + (float)source.NextDouble() * (maxInclusive - minInclusive);
    }
}

public static class Time
{
    /// <summary>
    /// Seconds the last frame took; the host sets it.
    /// </summary>
    public static float deltaTime { get; set; } = 1f / 60f;
}

public static class Debug
{
    public static void LogWarning(object message)
    {
        Console.WriteLine($"[Unity warning] {message}");
    }
}

/// <summary>
/// The art is missing, so a bundle file is a placeholder: a text list of blank assets, one
/// "Mesh Name" or "Material Name" a line. Prefabs may be added in code.
/// </summary>
public class AssetBundle : Object
{
    private readonly List<Object> assets = new();
    public static AssetBundle? LoadFromFile(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        var bundle = new AssetBundle { name = Path.GetFileName(path) };
        foreach (var line in File.ReadAllLines(path).Where(l => l.Trim().Length > 0))
        {
            var parts = line.Trim().Split(' ', 2);
            Object asset = parts[0] switch
            {
                "Mesh" => new Mesh(),
                "Material" => new Material(),
                _ => throw new InvalidDataException($"{path}: unknown asset type '{parts[0]}'"),
            };
            asset.name = parts[1];
            bundle.assets.Add(asset);
        }
        return bundle;
    }
    public void Add(Object asset)
    {
        assets.Add(asset);
    }
    public T? LoadAsset<T>(string name) where T : Object => assets.OfType<T>().FirstOrDefault(a => a.name == name);
    public T[] LoadAllAssets<T>() where T : Object => assets.OfType<T>().ToArray();
}

public static class Resources
{
    /// <summary>
    /// Every object not destroyed, loaded assets and inactive ones included.
    /// </summary>
    public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live<T>().ToArray();
}
