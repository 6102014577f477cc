// Stand-in for the Unity engine, which is not rebuilt: the frame loop, coroutines, input and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

// Runs frames of one fixed step each: Start, FixedUpdate, physics, Update, coroutines, end of frame.
public static class Engine
{
    internal static readonly List<(GameObject obj, float time)> destroys = new List<(GameObject, float)>();
    private static readonly List<Routine> routines = new List<Routine>();

    private class Routine
    {
        public MonoBehaviour Owner;
        public IEnumerator Body;
        public float Wake;
        public int Frame;
    }

    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            StartNew();
            Call("FixedUpdate");
            Physics.Simulate();
            Call("Update");
            foreach (var routine in routines.ToList())
            {
                if (routine.Owner.gameObject.destroyed)
                {
                    routines.Remove(routine);
                }
                else if (Time.frameCount > routine.Frame && Time.time >= routine.Wake - 1e-4f)
                {
                    Step(routine);
                }
            }
            Input.EndFrame();
            foreach (var due in destroys.Where(d => d.time <= Time.time + 1e-4f).ToList())
            {
                destroys.Remove(due);
                Object.DestroyNow(due.obj);
            }
            SceneManager.EndFrame();
            Time.frameCount++;
        }
        SceneManager.EndFrame();
        StartNew();
    }

    internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
    {
        var routine = new Routine { Owner = owner, Body = body };
        routines.Add(routine);
        Step(routine);
    }

    internal static void Clear()
    {
        foreach (var obj in GameObject.All.ToList())
        {
            Object.DestroyNow(obj);
        }
        destroys.Clear();
        routines.Clear();
        Physics.touching.Clear();
    }

    internal static bool Send(GameObject target, string method, params object[] args)
    {
        bool received = false;
        foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToList())
        {
            received |= Invoke(behaviour, method, args);
        }
        return received;
    }

    private static void Step(Routine routine)
    {
        if (!routine.Body.MoveNext())
        {
            routines.Remove(routine);
            return;
        }
        routine.Frame = Time.frameCount;
        routine.Wake = Time.time + (routine.Body.Current is WaitForSeconds wait ? wait.seconds : 0);
    }

    private static void StartNew()
    {
        List<MonoBehaviour> fresh;
        while ((fresh = Behaviours().Where(b => !b.started).ToList()).Count > 0)
        {
            foreach (var behaviour in fresh)
            {
                behaviour.started = true;
                Invoke(behaviour, "Start");
            }
        }
    }

    private static void Call(string method)
    {
        foreach (var behaviour in Behaviours().Where(b => b.started && b.gameObject.activeInHierarchy))
        {
            Invoke(behaviour, method);
        }
    }

    private static bool Invoke(MonoBehaviour behaviour, string method, params object[] args)
    {
        var info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // DoNotWrapExceptions lets an exception from a script leave Engine.Run and end the frame
        // there, unlike Unity, which logs it and goes on with the other scripts.
        info?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        return info != null;
    }

    private static List<MonoBehaviour> Behaviours()
    {
        return GameObject.All.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds)
    {
        this.seconds = seconds;
    }
}

public enum KeyCode
{
    Space, Escape, E, W, A, S, D, UpArrow, DownArrow, LeftArrow, RightArrow
}

public static class Input
{
    public static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
    public static float MouseX;
    public static float MouseY;
    private static readonly HashSet<KeyCode> last = new HashSet<KeyCode>();

    public static bool anyKeyDown => Held.Any(key => !last.Contains(key));

    public static bool GetKey(KeyCode key)
    {
        return Held.Contains(key);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return Held.Contains(key) && !last.Contains(key);
    }

    /// <summary>
    /// Keys give -1, 0 or 1 at once and unknown names give 0 here, unlike Unity, which smooths
    /// keyboard axes over time and throws for an axis that is not set up.
    /// </summary>
    public static float GetAxis(string axisName)
    {
        return axisName switch
        {
            "Vertical" => Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow),
            "Horizontal" => Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow),
            "Mouse X" => MouseX,
            "Mouse Y" => MouseY,
            _ => 0,
        };
    }

    public static void Release()
    {
        Held.Clear();
        last.Clear();
        MouseX = MouseY = 0;
    }

    internal static void EndFrame()
    {
        last.Clear();
        last.UnionWith(Held);
    }

    private static float Axis(KeyCode key, KeyCode other)
    {
        return GetKey(key) || GetKey(other) ? 1 : 0;
    }
}

public enum CursorLockMode
{
    None, Locked
}

public static class Cursor
{
    public static CursorLockMode lockState;
    public static bool visible = true;
}

public static class Application
{
    public static bool QuitRequested;

    /// <summary>
    /// Quit only sets the flag that Main checks; in a built Unity player it closes the application.
    /// </summary>
    public static void Quit()
    {
        QuitRequested = true;
    }
}

public static class Debug
{
    public static void Log(object message)
    {
        Console.WriteLine(message);
    }

    // Draws nothing: there is no renderer.
    public static void DrawLine(Vector3 start, Vector3 end, Color color)
    {
    }
}

public static class Resources
{
    /// <summary>
    /// Gives a new, empty object named after the path when a matching .mat file lies under
    /// Resources beside the program, and null otherwise; Unity loads the stored asset itself.
    /// </summary>
    public static T Load<T>(string path) where T : Object, new()
    {
        string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + ".mat");
        return System.IO.File.Exists(file) ? new T { name = path } : null;
    }
}

public class AudioClip : Object
{
}

// There is no sound device: a clip played is printed.
public class AudioSource : Component
{
    public float volume = 1;
    public float pitch = 1;

    public void PlayOneShot(AudioClip clip)
    {
        Console.WriteLine($"[sound] {clip.name}");
    }
}

public class Material : Object
{
}

public class Renderer : Component
{
    public Material material;
}

public class Canvas : Component
{
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header)
    {
    }
}

public class TooltipAttribute : Attribute
{
    public TooltipAttribute(string tooltip)
    {
    }
}
