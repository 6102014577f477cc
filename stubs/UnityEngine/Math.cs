// Stand-in for the Unity engine, which is not rebuilt: vectors, rotations, colours, time and chance.
using System;
using Numerics = System.Numerics;

namespace UnityEngine;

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

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 right => new Vector3(1, 0, 0);

    public static Vector3 operator +(Vector3 a, Vector3 b) => (Numerics.Vector3)a + (Numerics.Vector3)b;
    public static Vector3 operator -(Vector3 a, Vector3 b) => (Numerics.Vector3)a - (Numerics.Vector3)b;
    public static Vector3 operator -(Vector3 a) => -(Numerics.Vector3)a;
    public static Vector3 operator *(Vector3 a, float d) => (Numerics.Vector3)a * d;
    public static Vector3 operator *(float d, Vector3 a) => (Numerics.Vector3)a * d;

    public static implicit operator Numerics.Vector3(Vector3 v) => new Numerics.Vector3(v.x, v.y, v.z);
    public static implicit operator Vector3(Numerics.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

    public override string ToString()
    {
        return FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }
}

public struct Quaternion
{
    private const float Radians = MathF.PI / 180;
    private Numerics.Quaternion value;

    private Quaternion(Numerics.Quaternion value)
    {
        this.value = value;
    }

    public static Quaternion identity => new Quaternion(Numerics.Quaternion.Identity);

    public static Quaternion Euler(float x, float y, float z)
    {
        return new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(y * Radians, x * Radians, z * Radians));
    }

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        return new Quaternion(Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.Normalize(axis), angle * Radians));
    }

    public static Quaternion LookRotation(Vector3 forward)
    {
        float yaw = MathF.Atan2(forward.x, forward.z);
        float pitch = MathF.Atan2(-forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z));
        return new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(yaw, pitch, 0));
    }

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        return new Quaternion(Numerics.Quaternion.Slerp(a.value, b.value, Math.Clamp(t, 0, 1)));
    }

    public static Quaternion Inverse(Quaternion q)
    {
        return new Quaternion(Numerics.Quaternion.Inverse(q.value));
    }

    // Applies b first, then a.
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(Numerics.Quaternion.Concatenate(b.value, a.value));
    public static Vector3 operator *(Quaternion q, Vector3 v) => Numerics.Vector3.Transform(v, q.value);
}

public struct Color
{
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a = 1)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static Color green => new Color(0, 1, 0);
    public static Color blue => new Color(0, 0, 1);
}

public static class Mathf
{
    public static float Clamp(float value, float min, float max)
    {
        return Math.Clamp(value, min, max);
    }
}

public static class Time
{
    public static int frameCount { get; internal set; }
    public static float time => frameCount * fixedDeltaTime;
    /// <summary>
    /// deltaTime always equals the 0.02 fixed step here, unlike Unity, where it is the duration of
    /// the last frame.
    /// </summary>
    public static float deltaTime => fixedDeltaTime;
    public static float fixedDeltaTime => 0.02f;
}

public static class Random
{
    private static System.Random generator = new System.Random();

    public static float value => (float)generator.NextDouble();

    public static void InitState(int seed)
    {
        generator = new System.Random(seed);
    }

    public static int Range(int minInclusive, int maxExclusive)
    {
        return minInclusive < maxExclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;
    }

    public static float Range(float minInclusive, float maxInclusive)
    {
        return minInclusive + value * (maxInclusive - minInclusive);
    }
}
