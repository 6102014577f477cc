// Stand-in for the Unity engine, which is not rebuilt: scenes that the host registers and loads.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    private static string pending;

    public static string ActiveScene { get; private set; }

    public static void Register(string sceneName, Action build)
    {
        scenes[sceneName] = build;
    }

    public static void LoadScene(string sceneName)
    {
        if (!scenes.ContainsKey(sceneName))
        {
            // An unregistered name throws here, unlike Unity, which logs an error and loads
            // nothing.
            throw new ArgumentException($"Scene '{sceneName}' is not registered");
        }
        pending = sceneName;
    }

    internal static void EndFrame()
    {
        if (pending == null)
        {
            return;
        }
        Engine.Clear();
        ActiveScene = pending;
        pending = null;
        scenes[ActiveScene]();
    }
}
