// The Unity player's part: builds the startup scene that the engine would load, runs the stand-in's
// frame loop, and reads the player's commands, one a line, from standard input (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Player
{
    public static int Main(string[] args)
    {
        string data = args.Length > 1 && args[0] == "--data" ? args[1]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NoticeMeSenpai");
        Directory.CreateDirectory(data);
        Application.persistentDataPath = data;
        Start();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string arg = words.Length > 1 ? words[1] : "";
            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "frames": PlayerLoop.Frames(int.Parse(arg)); break;
                case "wait": PlayerLoop.Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "tap": Tap(Target(arg, "tap")); break;
                case "drag": Drag(arg); break;
                case "type": TouchScreenKeyboard.Type(arg); PlayerLoop.Frame(); break;
                case "back": PlayerLoop.Back(); break;
                case "pause": PlayerLoop.Pause(); PlayerLoop.Frame(); break;
                case "resume": PlayerLoop.Resume(); PlayerLoop.Frame(); break;
                case "show": Show(); break;
                case "quit": PlayerLoop.Quit(); return 0;
                case "": break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
            if (Application.QuitRequested)
                break;
        }
        PlayerLoop.Quit();
        return 0;
    }

    /// <summary>The startup scene: a GameObject holding Main and TapHandler, and the camera holding UICamera.</summary>
    public static void Start()
    {
        Application.OnLoadLevel = level => Start();
        WWW.MapHost("game-news-feed.example", Path.Combine(AppContext.BaseDirectory, "NewsFeed"));
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 0f, -10f);
        cam.AddComponent<Camera>();
        cam.AddComponent<PRIRORA.UI.UICamera>();

        GameObject main = new GameObject("Main");
        main.AddComponent<global::Main>();
        main.AddComponent<TapHandler>();
    }

    /// <summary>The one active object whose path ends with the path; says so when there is none or several.</summary>
    private static GameObject Target(string path, string command)
    {
        List<GameObject> found = PlayerLoop.FindAll(path);
        if (found.Count == 0)
            Console.WriteLine(command + ": no active object ends with " + path);
        else if (found.Count > 1)
            foreach (GameObject go in found)
                Console.WriteLine(command + ": several: " + PlayerLoop.PathOf(go.transform));
        return found.Count == 1 ? found[0] : null;
    }

    private static void Tap(GameObject target)
    {
        if (target != null)
            PlayerLoop.Tap(target);
    }

    /// <summary>`drag PATH N`: a finger rubbing over the object for N frames; `drag PATH N to PATH2`: moving to the other.</summary>
    private static void Drag(string arg)
    {
        int toAt = arg.LastIndexOf(" to ");
        GameObject to = toAt < 0 ? null : Target(arg.Substring(toAt + 4), "drag");
        arg = toAt < 0 ? arg : arg.Substring(0, toAt);
        int at = arg.LastIndexOf(' ');
        GameObject target = Target(arg.Substring(0, Math.Max(0, at)), "drag");
        if (target != null && toAt < 0)
            PlayerLoop.Drag(target, int.Parse(arg.Substring(at + 1)));
        else if (target != null && to != null)
            PlayerLoop.Drag(target, int.Parse(arg.Substring(at + 1)), to);
    }

    // GetComponents, unlike GetComponent on a blank prefab, adds nothing.
    private static T First<T>(Transform t) where T : class
    {
        T[] all = t.GetComponents<T>();
        return all.Length > 0 ? all[0] : null;
    }

    /// <summary>The renderer's stand-in: the scene stack, then each active object that would draw.</summary>
    public static void Show()
    {
        List<string> stack = new List<string>();
        for (Manager s = SceneManager.Instance == null ? null : SceneManager.Instance.CurrentScene; s is Scene; s = s.Parent)
            stack.Insert(0, s.GetType().Name);
        Console.WriteLine("scenes: " + string.Join(" > ", stack));

        foreach (GameObject root in GameObject.Roots.ToArray())
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>())
            {
                string what = null;
                TextMesh text = First<TextMesh>(t);
                SpriteRenderer sprite = First<SpriteRenderer>(t);
                SVGImporter.SVGRenderer svg = First<SVGImporter.SVGRenderer>(t);
                if (text != null)
                    what = "text \"" + text.text.Replace("\n", "\\n") + "\"";
                else if (sprite != null && sprite.enabled && sprite.sprite != null)
                    what = "sprite " + sprite.sprite.name;
                else if (svg != null && svg.enabled && svg.vectorGraphics != null)
                    what = "svg " + svg.vectorGraphics.name;
                if (what != null)
                    Console.WriteLine("  " + PlayerLoop.PathOf(t) + ": " + what);
            }
        }
    }
}
