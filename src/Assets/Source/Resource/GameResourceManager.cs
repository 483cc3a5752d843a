/*
 * Supplies the game pack's resource tables to the ResourceManager base class. Static tables map
 * each prefab and sprite ID to a path, and per-instance dictionaries of GameObject, Sprite and the
 * other asset types are handed over beside them, each through its own override. The constructor
 * fixes the prefab and sprite ID ranges to the GAME_START to GAME_END span. The spritesheet,
 * material and SVG path tables are empty in this pack, and _Destroy clears and drops the prefab,
 * sprite and spritesheet dictionaries.
 */
using UnityEngine;
using SVGImporter;
using System.Collections.Generic;

namespace PRIRORA.Resource
{
	public class GameResourceManager : ResourceManager 
	{

		/// <summary>
		/// Static and readonly, so every instance shares one ID-to-path table, while the matching
		/// GameObject dictionary below belongs to each instance.
		/// </summary>
		private static readonly Dictionary<PrefabID, string> s_prefabPathDictionary = new Dictionary<PrefabID, string>()
		{
			{PrefabID.GameRoot, "Prefabs/GameRoot"},
			{PrefabID.BG1, "Prefabs/BGs/BG1"},
			{PrefabID.BG2, "Prefabs/BGs/BG2"},
			{PrefabID.BG3, "Prefabs/BGs/BG3"},
			{PrefabID.BG4, "Prefabs/BGs/BG4"},
			{PrefabID.BG5, "Prefabs/BGs/BG5"},
			{PrefabID.BG6, "Prefabs/BGs/BG6"},
			{PrefabID.BG7, "Prefabs/BGs/BG7"},
			{PrefabID.BG8, "Prefabs/BGs/BG8"},
			{PrefabID.BG9, "Prefabs/BGs/BG9"},
			{PrefabID.BG10, "Prefabs/BGs/BG10"},
			{PrefabID.BG11, "Prefabs/BGs/BG11"},
			{PrefabID.Counter, "Prefabs/BGs/coffeeSet"}
		};
		
		private Dictionary<PrefabID, GameObject> m_prefabDictionary = new Dictionary<PrefabID, GameObject>();

		private static readonly Dictionary<SpriteID, string> s_spritePathDictionary = new Dictionary<SpriteID, string>()
		{
			{SpriteID.Cafe1, "Source/UI/Cafe Theme/cafe1"},
			{SpriteID.Cafe2, "Source/UI/Cafe Theme/cafe2"},
			{SpriteID.Cafe3, "Source/UI/Cafe Theme/cafe3"},
			{SpriteID.Cafe4, "Source/UI/Cafe Theme/cafe4"},
			{SpriteID.Cafe5, "Source/UI/Cafe Theme/cafe5"},
			{SpriteID.Cafe6, "Source/UI/Cafe Theme/cafe6"},
			{SpriteID.Cafe7, "Source/UI/Cafe Theme/cafe7"},
			{SpriteID.Cafe8, "Source/UI/Cafe Theme/cafe8"},
			{SpriteID.Cafe9, "Source/UI/Cafe Theme/cafe9"},
			{SpriteID.Cafe10, "Source/UI/Cafe Theme/cafe10"},
			{SpriteID.Cafe11, "Source/UI/Cafe Theme/cafe11"}
		};
		
		private Dictionary<SpriteID, Sprite> m_spriteDictionary = new Dictionary<SpriteID, Sprite> ();

		/// <summary>
		/// Empty: this pack registers no spritesheets, and the material and SVG tables below are
		/// empty as well.
		/// </summary>
		private static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string>()
		{
		};
		
		private Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();

		private static readonly Dictionary<MaterialID, string> s_materialPathDictionary = new Dictionary<MaterialID, string>()
		{
		};
		
		/// <summary>
		/// Left unassigned, unlike the other instance dictionaries, so GetMaterialDictionary
		/// returns null.
		/// </summary>
		private Dictionary<MaterialID, Material> m_materialDictionary;

		private static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>()
		{
		};
		
		private Dictionary<SVGAssetID, SVGAsset> m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGAsset>();
		
		/// <summary>
		/// Only the prefab and sprite ID ranges are set here.
		/// </summary>
		public GameResourceManager ()
		{
			m_startPrefabID = PrefabID.GAME_START;
			m_endPrefabID = PrefabID.GAME_END;

			m_startSpriteID = SpriteID.GAME_START;
			m_endSpriteID = SpriteID.GAME_END;
		}
		
		/// <summary>
		/// Tags these tables as belonging to the Game pack.
		/// </summary>
		public override ResourcePack GetResourcePack()
		{
			return ResourcePack.Game;
		}
		
		protected override Dictionary<PrefabID, string> GetPrefabPathDictionary ()
		{
			return s_prefabPathDictionary;
		}
		
		protected override Dictionary<PrefabID, GameObject> GetPrefabDictionary ()
		{
			return m_prefabDictionary;
		}
		
		protected override Dictionary<SpriteID, string> GetSpritePathDictionary ()
		{
			return s_spritePathDictionary;
		}
		
		protected override Dictionary<SpriteID, Sprite> GetSpriteDictionary ()
		{
			return m_spriteDictionary;
		}
		
		protected override Dictionary<SpritesheetID, string> GetSpritesheetPathDictionary ()
		{
			return s_spritesheetPathDictionary;
		}
		
		protected override Dictionary<SpritesheetID, Sprite[]> GetSpritesheetDictionary ()
		{
			return m_spritesheetDictionary;
		}
		
		protected override Dictionary<MaterialID, string> GetMaterialPathDictionary ()
		{
			return s_materialPathDictionary;
		}
		
		protected override Dictionary<MaterialID, Material> GetMaterialDictionary ()
		{
			return m_materialDictionary;
		}
		
		protected override Dictionary<SVGAssetID, string> GetSVGAssetPathDictionary ()
		{
			return s_svgAssetPathDictionary;
		}
		
		protected override Dictionary<SVGAssetID, SVGAsset> GetSVGAssetDictionary ()
		{
			return m_svgAssetDictionary;
		}

		/// <summary>
		/// Clearing before nulling also empties the dictionary for any other holder of the same
		/// reference; afterwards the prefab, sprite and spritesheet getters return null, while the
		/// SVG dictionary is left as it is.
		/// </summary>
		protected override void _Destroy ()
		{
			if(m_prefabDictionary != null)
			{
				m_prefabDictionary.Clear();
				m_prefabDictionary = null;
			}
			
			if(m_spriteDictionary != null)
			{
				m_spriteDictionary.Clear();
				m_spriteDictionary = null;
			}
			
			if(m_spritesheetDictionary != null)
			{
				m_spritesheetDictionary.Clear();
				m_spritesheetDictionary = null;
			}
		}
	}
}
