// Stand-in for the Unity engine, which is not rebuilt: box colliders, raycasts and a falling rigidbody.
using System;
using System.Collections.Generic;
using System.Linq;
using Numerics = System.Numerics;

namespace UnityEngine;

public class Collider : Component
{
    public bool isTrigger;
}

public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = new Vector3(1, 1, 1);

    internal (Vector3 min, Vector3 max) Bounds()
    {
        Quaternion rotation = transform.rotation;
        Vector3 mid = transform.position + rotation * center;
        Vector3 half = Numerics.Vector3.Abs(rotation * new Vector3(size.x / 2, 0, 0))
            + Numerics.Vector3.Abs(rotation * new Vector3(0, size.y / 2, 0))
            + Numerics.Vector3.Abs(rotation * new Vector3(0, 0, size.z / 2));
        return (mid - half, mid + half);
    }
}

public class Rigidbody : Component
{
    public bool freezeRotation;
    public Vector3 velocity;

    public void AddForce(float x, float y, float z)
    {
        velocity += new Vector3(x, y, z) * Time.fixedDeltaTime;
    }
}

public class Collision
{
    public GameObject gameObject;
    public Collider collider;
}

public struct Ray
{
    public Vector3 origin;
    public Vector3 direction;

    public Ray(Vector3 origin, Vector3 direction)
    {
        this.origin = origin;
        this.direction = Numerics.Vector3.Normalize(direction);
    }
}

public struct RaycastHit
{
    public Collider collider;
    public Transform transform => collider.transform;
}

public static class Physics
{
    private const float Gravity = -9.81f;
    private const float Epsilon = 1e-4f;
    internal static readonly HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

    public static bool Raycast(Ray ray, float maxDistance)
    {
        return Raycast(ray, out _, maxDistance);
    }

    public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
    {
        hit = default;
        float nearest = maxDistance;
        foreach (var box in Boxes())
        {
            // Distances along the ray to each pair of faces; a box holding the origin gives enter < 0.
            var (min, max) = box.Bounds();
            var t1 = (Numerics.Vector3)(min - ray.origin) / ray.direction;
            var t2 = (Numerics.Vector3)(max - ray.origin) / ray.direction;
            var near = Numerics.Vector3.Min(t1, t2);
            var far = Numerics.Vector3.Max(t1, t2);
            float enter = Math.Max(near.X, Math.Max(near.Y, near.Z));
            if (enter >= 0 && enter <= Math.Min(far.X, Math.Min(far.Y, far.Z)) && enter <= nearest)
            {
                nearest = enter;
                hit.collider = box;
            }
        }
        return hit.collider != null;
    }

    internal static void Simulate()
    {
        foreach (var body in GameObject.All.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null).ToList())
        {
            Fall(body);
        }

        var boxes = Boxes();
        var now = new HashSet<(BoxCollider, BoxCollider)>();
        foreach (var a in boxes)
        {
            // Any two overlapping boxes on different objects raise messages here, while Unity
            // needs a Rigidbody on at least one of them.
            foreach (var b in boxes.Where(b => b.id > a.id && b.gameObject != a.gameObject && Overlap(a.Bounds(), b.Bounds())))
            {
                now.Add((a, b));
            }
        }
        foreach (var (a, b) in now.Where(pair => !touching.Contains(pair)).ToList())
        {
            if (a.isTrigger || b.isTrigger)
            {
                Engine.Send(a.gameObject, "OnTriggerEnter", b);
                Engine.Send(b.gameObject, "OnTriggerEnter", a);
            }
            else
            {
                Engine.Send(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject, collider = b });
                Engine.Send(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject, collider = a });
            }
        }
        // Only triggers get exit messages, and no Stay messages are sent; Unity also sends
        // OnCollisionExit and the Stay messages.
        foreach (var (a, b) in touching.Where(pair => !now.Contains(pair)).ToList())
        {
            if (a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy && (a.isTrigger || b.isTrigger))
            {
                Engine.Send(a.gameObject, "OnTriggerExit", b);
                Engine.Send(b.gameObject, "OnTriggerExit", a);
            }
        }
        touching.Clear();
        touching.UnionWith(now);
    }

    // Moves the body under gravity and sets it down on top of a solid box it falls onto.
    private static void Fall(Rigidbody body)
    {
        body.velocity += new Vector3(0, Gravity * Time.fixedDeltaTime, 0);
        var own = body.GetComponent<BoxCollider>();
        float before = own.Bounds().min.y;
        body.transform.position += body.velocity * Time.fixedDeltaTime;
        var (min, max) = own.Bounds();
        // Solid boxes stop a body only from above, and nothing blocks or pushes it sideways as in
        // Unity; a body set down exactly on a face does not overlap it, so landing raises no
        // OnCollisionEnter.
        foreach (var (lo, hi) in Boxes().Where(b => !b.isTrigger && b != own).Select(b => b.Bounds()))
        {
            bool over = min.x < hi.x - Epsilon && max.x > lo.x + Epsilon && min.z < hi.z - Epsilon && max.z > lo.z + Epsilon;
            if (over && body.velocity.y <= 0 && before >= hi.y - Epsilon && min.y < hi.y)
            {
                body.transform.position += new Vector3(0, hi.y - min.y, 0);
                body.velocity.y = 0;
                return;
            }
        }
    }

    private static List<BoxCollider> Boxes()
    {
        return GameObject.All.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<BoxCollider>()).ToList();
    }

    private static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b)
    {
        return Below(a.min, b.max) && Below(b.min, a.max);
    }

    // Strictly below on every axis, so that touching faces do not overlap.
    private static bool Below(Vector3 a, Vector3 b)
    {
        return a.x < b.x - Epsilon && a.y < b.y - Epsilon && a.z < b.z - Epsilon;
    }
}
