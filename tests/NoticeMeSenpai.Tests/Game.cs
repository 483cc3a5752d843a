using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as a player does: the example's startup scene, the stand-in's player loop, and taps
/// on named objects. Each start is a fresh process's start: the world is emptied and the game's statics
/// get back the values they had when the tests began.
/// </summary>
public static class Game
{
    /// <summary>
    /// First value of every writable static, taken at the first start.
    /// </summary>
    private static Dictionary<FieldInfo, object> s_statics;

    public static string NewFolder()
    {
        // Each folder gets a new GUID, so no test sees another test's save.
        string folder = Path.Combine(Path.GetTempPath(), "nms-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>Starts the game on the folder (a new one when null) and steps until the hub runs.</summary>
    public static string Start(string folder = null)
    {
        PlayerLoop.Reset();
        _RestoreStatics();
        folder = folder ?? NewFolder();
        // The game reads its save from this folder, so it is set before the player starts.
        Application.persistentDataPath = folder;
        Player.Start();
        // A start is given 120 frames to reach the hub.
        Frames(120);
        return folder;
    }

    public static void Frames(int count)
    {
        PlayerLoop.Frames(count);
    }

    public static Scene Current
    {
        get { return SceneManager.Instance.CurrentScene; }
    }

    /// <summary>The one active object whose path ends with the given path.</summary>
    public static GameObject Find(string pathEnd)
    {
        List<GameObject> found = PlayerLoop.FindAll(pathEnd);
        // Zero matches or several matches both fail, and the message names the count.
        Assert.True(found.Count == 1, found.Count + " active objects end with " + pathEnd);
        return found[0];
    }

    public static bool Exists(string pathEnd)
    {
        return PlayerLoop.FindAll(pathEnd).Count > 0;
    }

    public static void Tap(string pathEnd, int frames = 10)
    {
        PlayerLoop.Tap(Find(pathEnd));
        Frames(frames);
    }

    public static string Text(string pathEnd)
    {
        // The first TextMesh on the object.
        return Find(pathEnd).GetComponents<TextMesh>()[0].text;
    }

    private static void _RestoreStatics()
    {
        List<Type> types = new List<Type>();
        types.AddRange(typeof(Main).Assembly.GetTypes());
        types.AddRange(typeof(PlayerLoop).Assembly.GetTypes());

        // The first call only records the values; later calls write them back.
        if (s_statics == null)
        {
            s_statics = new Dictionary<FieldInfo, object>();
            foreach (Type t in types)
            {
                // A static field of an open generic type cannot be read.
                if (t.IsGenericTypeDefinition)
                    continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsLiteral)
                        s_statics[f] = f.GetValue(null);
            }
            return;
        }

        foreach (KeyValuePair<FieldInfo, object> pair in s_statics)
            pair.Key.SetValue(null, pair.Value);
    }
}
