// Stand-in for the Unity engine, which is not rebuilt: scene objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    private static int count;
    internal readonly int id = ++count;
    internal bool destroyed;

    public virtual string name { get; set; }

    public static implicit operator bool(Object obj)
    {
        return obj is not null && !obj.destroyed;
    }

    // Copies the whole hierarchy; references into it are pointed at the copies.
    public static GameObject Instantiate(GameObject original, Transform parent = null)
    {
        var copies = new Dictionary<Object, Object>();
        GameObject copy = Copy(original, copies);
        foreach (var component in copies.Values.OfType<Component>().Where(c => c is not Transform))
        {
            Repoint(component, copies);
        }
        if (parent == null)
        {
            copy.transform.localPosition = original.transform.position;
            copy.transform.localRotation = original.transform.rotation;
        }
        else
        {
            copy.transform.SetParent(parent, false);
        }
        return copy;
    }

    private static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
    {
        var copy = new GameObject(original.name) { tag = original.tag };
        copy.SetActive(original.activeSelf);
        copy.transform.localPosition = original.transform.localPosition;
        copy.transform.localRotation = original.transform.localRotation;
        copies[original] = copy;
        copies[original.transform] = copy.transform;
        foreach (var component in original.components.Skip(1))
        {
            var clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            if (clone is MonoBehaviour behaviour)
            {
                behaviour.started = false;
            }
            copy.components.Add(clone);
            copies[component] = clone;
        }
        foreach (var child in original.transform.children)
        {
            Copy(child.gameObject, copies).transform.SetParent(copy.transform, false);
        }
        return copy;
    }

    private static void Repoint(Component component, Dictionary<Object, Object> copies)
    {
        object Map(object item) => item is Object obj && copies.TryGetValue(obj, out var copy) ? copy : item;
        for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                object value = field.GetValue(component);
                if (value is IList list && value.GetType().IsGenericType)
                {
                    var fresh = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        fresh.Add(Map(item));
                    }
                    value = fresh;
                }
                field.SetValue(component, Map(value));
            }
        }
    }

    public static void Destroy(GameObject obj, float t = 0)
    {
        if (obj != null)
        {
            Engine.destroys.Add((obj, Time.time + t));
        }
    }

    internal static void DestroyNow(GameObject obj)
    {
        if (obj.destroyed)
        {
            return;
        }
        obj.transform.SetParent(null);
        foreach (var child in obj.transform.children.ToList())
        {
            DestroyNow(child.gameObject);
        }
        obj.destroyed = true;
        GameObject.All.Remove(obj);
    }
}

public class GameObject : Object
{
    internal static readonly List<GameObject> All = new List<GameObject>();
    internal readonly List<Component> components = new List<Component>();

    public string tag = "Untagged";
    public Transform transform { get; }
    public GameObject gameObject => this;
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        components.Add(transform);
        All.Add(this);
    }

    /// <summary>
    /// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
    /// behaviours.
    /// </summary>
    public void SetActive(bool value)
    {
        activeSelf = value;
    }

    public T GetComponent<T>() where T : Component
    {
        // A destroyed object throws ObjectDisposedException here, where Unity throws
        // MissingReferenceException.
        return destroyed ? throw new ObjectDisposedException(name) : components.OfType<T>().FirstOrDefault();
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public bool CompareTag(string tag)
    {
        return this.tag == tag;
    }

    public void SendMessage(string methodName)
    {
        if (!Engine.Send(this, methodName))
        {
            Debug.Log($"SendMessage {methodName} has no receiver!");
        }
    }

    /// <summary>
    /// Matches the plain name only; Unity's GameObject.Find also accepts a slash-separated path.
    /// </summary>
    public static GameObject Find(string name)
    {
        return All.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public static GameObject FindGameObjectWithTag(string tag)
    {
        return All.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public string tag => gameObject.tag;

    public override string name
    {
        get => gameObject.name;
        set => gameObject.name = value;
    }

    public T GetComponent<T>() where T : Component
    {
        return gameObject.GetComponent<T>();
    }
}

public class MonoBehaviour : Component
{
    internal bool started;

    /// <summary>
    /// Returns nothing here, where Unity returns a Coroutine that StopCoroutine can take.
    /// </summary>
    public void StartCoroutine(IEnumerator routine)
    {
        Engine.StartCoroutine(this, routine);
    }
}

public class Transform : Component, IEnumerable
{
    internal readonly List<Transform> children = new List<Transform>();

    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Transform parent { get; private set; }

    /// <summary>
    /// Transforms here have no scale, so position combines only the parents' positions and
    /// rotations, where Unity also applies their scale.
    /// </summary>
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

    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    public void SetParent(Transform newParent, bool worldPositionStays = true)
    {
        Vector3 worldPosition = position;
        Quaternion worldRotation = rotation;
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
        if (worldPositionStays)
        {
            position = worldPosition;
            rotation = worldRotation;
        }
    }

    /// <summary>
    /// Looks only at direct children by name, where Unity's Transform.Find also follows a
    /// slash-separated path.
    /// </summary>
    public Transform Find(string name)
    {
        return children.FirstOrDefault(c => c.name == name);
    }

    public IEnumerator GetEnumerator()
    {
        return children.ToList().GetEnumerator();
    }
}
