/*
 * Holds a resource pack's tables and loads its assets on demand. A subclass supplies, for each
 * asset type, a table from ID to Resources path and a cache from ID to loaded asset. `_Get` serves
 * prefab, sprite and SVG requests from the cache first, and falls back to `Resources.Load` by
 * path, storing what it gets. `Load` warms the caches by requesting every listed ID, and `Unload`
 * passes teardown to the subclass's `_Destroy`.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PRIRORA.Resource
{
    /// <summary>
    /// One resource pack: its ID-to-path tables and the assets loaded from them. ResourceLoader loads
    /// the pack and asks it for assets; an asset of the pack not loaded yet is loaded when asked for.
    /// </summary>
    public abstract class ResourceManager
    {
        protected PrefabID m_startPrefabID;
        protected PrefabID m_endPrefabID;
        protected SpriteID m_startSpriteID;
        protected SpriteID m_endSpriteID;
        protected SVGAssetID m_startSVGAssetID;
        protected SVGAssetID m_endSVGAssetID;

        public abstract ResourcePack GetResourcePack();

        protected abstract Dictionary<PrefabID, string> GetPrefabPathDictionary();
        protected abstract Dictionary<PrefabID, GameObject> GetPrefabDictionary();
        protected abstract Dictionary<SpriteID, string> GetSpritePathDictionary();
        protected abstract Dictionary<SpriteID, Sprite> GetSpriteDictionary();
        protected abstract Dictionary<SpritesheetID, string> GetSpritesheetPathDictionary();
        protected abstract Dictionary<SpritesheetID, Sprite[]> GetSpritesheetDictionary();
        protected abstract Dictionary<MaterialID, string> GetMaterialPathDictionary();
        protected abstract Dictionary<MaterialID, Material> GetMaterialDictionary();
        protected abstract Dictionary<SVGAssetID, string> GetSVGAssetPathDictionary();
        protected abstract Dictionary<SVGAssetID, SVGImporter.SVGAsset> GetSVGAssetDictionary();
        protected abstract void _Destroy();

        /// <summary>
        /// Requests each ID in the prefab, sprite and SVG path tables so that each is loaded into
        /// its cache; spritesheet and material tables are not walked here.
        /// </summary>
        public void Load()
        {
            foreach (PrefabID id in GetPrefabPathDictionary().Keys)
                GetPrefab(id);
            foreach (SpriteID id in GetSpritePathDictionary().Keys)
                GetSprite(id);
            foreach (SVGAssetID id in GetSVGAssetPathDictionary().Keys)
                GetSVGAsset(id);
        }

        public void Unload()
        {
            _Destroy();
        }

        public GameObject GetPrefab(PrefabID id)
        {
            return _Get(id, GetPrefabPathDictionary(), GetPrefabDictionary());
        }

        public Sprite GetSprite(SpriteID id)
        {
            return _Get(id, GetSpritePathDictionary(), GetSpriteDictionary());
        }

        public SVGImporter.SVGAsset GetSVGAsset(SVGAssetID id)
        {
            return _Get(id, GetSVGAssetPathDictionary(), GetSVGAssetDictionary());
        }

        /// <summary>
        /// Returns the cached asset if there is one, null if the ID has no path, and otherwise
        /// loads it from Resources. A null cache means nothing is stored, so each call loads again.
        /// </summary>
        private static T _Get<TID, T>(TID id, Dictionary<TID, string> paths, Dictionary<TID, T> assets) where T : Object
        {
            T asset;
            string path;
            // The key test is TryGetValue rather than the value, so a load that returned null is
            // stored as null and later calls return null without loading again.
            if (assets != null && assets.TryGetValue(id, out asset))
                return asset;
            if (!paths.TryGetValue(id, out path))
                return null;

            // Resources.Load returns null when no asset of type T is at the path.
            asset = Resources.Load<T>(path);
            if (assets != null)
                assets[id] = asset;
            return asset;
        }
    }
}
