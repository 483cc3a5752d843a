/*
 * Queues resource packs and loads one per _Update call, with all queues and managers in static
 * fields so the static getters work from anywhere. _Initialize creates the managers and empties
 * the queues. LoadResourcePack adds a pack, and _Update loads the front one and moves it to
 * s_loaded. The GetResource overloads ask each manager in array order for an asset, and _Dispose
 * unloads every manager.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIRORA.Resource;

/// <summary>
/// Loads resource packs, one a frame, and hands out their assets. A prefab is handed out as a new
/// instance, under the current scene's root.
/// </summary>
public class ResourceLoader : Manager
{
    private static ResourceManager[] s_managers = null;
    private static List<ResourcePack> s_queue = new List<ResourcePack>();
    private static List<ResourcePack> s_loaded = new List<ResourcePack>();
    /// <summary>
    /// Counts packs queued since the queue was last empty; it is the percentage's denominator and
    /// resets once _Update finds the queue empty.
    /// </summary>
    private static int s_queuedCount = 0;

    public static bool HasFinishedLoading
    {
        get { return s_queue.Count == 0; }
    }

    public static float LoadingPercentageComplete
    {
        // With 4 packs queued and 1 left, this gives 1 - 1/4 = 0.75; with nothing queued it
        // reports 1.
        get { return s_queuedCount == 0 ? 1.0f : 1.0f - (float)s_queue.Count / s_queuedCount; }
    }

    public static void LoadResourcePack(ResourcePack pack)
    {
        // A pack already loaded or waiting is ignored, so it is loaded at most once while s_loaded
        // holds it.
        if (s_loaded.Contains(pack) || s_queue.Contains(pack))
            return;

        s_queue.Add(pack);
        s_queuedCount++;
    }

    public static GameObject GetResource(PrefabID id, bool isChildOfScene = true)
    {
        // The first manager holding the prefab wins, and each call returns a fresh instance that
        // the caller owns. s_managers is null before _Initialize, so a call made before it throws.
        foreach (ResourceManager manager in s_managers)
        {
            GameObject prefab = manager.GetPrefab(id);
            if (prefab == null)
                continue;

            GameObject obj = Object.Instantiate(prefab) as GameObject;
            if (isChildOfScene)
                UtilityLib.SetParentToCurrentScene(obj);
            return obj;
        }
        return null;
    }

    public static Sprite GetResource(SpriteID id)
    {
        foreach (ResourceManager manager in s_managers)
        {
            Sprite sprite = manager.GetSprite(id);
            if (sprite != null)
                return sprite;
        }
        return null;
    }

    public static SVGImporter.SVGAsset GetResource(SVGAssetID id)
    {
        foreach (ResourceManager manager in s_managers)
        {
            SVGImporter.SVGAsset asset = manager.GetSVGAsset(id);
            if (asset != null)
                return asset;
        }
        return null;
    }

    protected override void _Initialize(params object[] param)
    {
        // _Update indexes this array with a pack's value, so the array's order must match the
        // ResourcePack values.
        s_managers = new ResourceManager[]
        {
            new MainResourceManager(), new TitleResourceManager(), new OptionsResourceManager(),
            new GameResourceManager(), new CharacterResourceManager(), new ItemResourceManager(),
            new EggResourceManager(), new InteractionsResourceManager()
        };
        s_queue.Clear();
        s_loaded.Clear();
        s_queuedCount = 0;
    }

    protected override void _Update(float dt)
    {
        if (s_queue.Count == 0)
        {
            s_queuedCount = 0;
            return;
        }

        s_managers[(int)s_queue[0]].Load();
        s_loaded.Add(s_queue[0]);
        s_queue.RemoveAt(0);
    }

    protected override void _Dispose()
    {
        foreach (ResourceManager manager in s_managers)
            manager.Unload();
    }
}
