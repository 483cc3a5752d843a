/*
 * Defines the interaction resource pack's tables, which map prefab, sprite, spritesheet, material
 * and SVG IDs to asset paths, and holds an instance cache for each asset kind. The overrides
 * expose each path table and cache to the ResourceManager base. This class itself supplies only
 * the entries, the prefab and sprite ID bounds, and cleanup. The path tables are static and
 * readonly, so every instance shares them, while the caches belong to each instance and are
 * released in _Destroy.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRORA.Resource
{
	public class InteractionsResourceManager : ResourceManager
	{
		

		/// <summary>
		/// A single prefab, the interaction root. Keys are PrefabID members, so a new entry needs a
		/// matching enum member.
		/// </summary>
		static readonly Dictionary<PrefabID, string> s_prefabPathDictionary = new Dictionary<PrefabID, string>()
		{
            {PrefabID.InteractionRoot, "Prefabs/Interaction Root"}
		};

		#region Sprites
		/// <summary>
		/// Each character theme has two entries: the CG and an _Eyes variant whose file name ends
		/// in _closed, e.g. ARCHERY maps to archery and archery_closed. That gives 26 themes and 52
		/// entries. TEA is the only key whose file name differs from it, tea_ceremony. The
		/// collection initializer calls Add, so a duplicate key throws while the type is
		/// initialized.
		/// </summary>
		static readonly Dictionary<SpriteID, string> s_spritePathDictionary = new Dictionary<SpriteID, string>()
        {
            {SpriteID.ARCHERY_Interaction_CG, "Source/UI/Interaction/CG/archery"},
            {SpriteID.ARCHERY_Interaction_CG_Eyes, "Source/UI/Interaction/CG/archery_closed"},
            {SpriteID.ART_Interaction_CG, "Source/UI/Interaction/CG/art"},
            {SpriteID.ART_Interaction_CG_Eyes, "Source/UI/Interaction/CG/art_closed"},
            {SpriteID.BASKETBALL_Interaction_CG, "Source/UI/Interaction/CG/basketball"},
            {SpriteID.BASKETBALL_Interaction_CG_Eyes, "Source/UI/Interaction/CG/basketball_closed"},
            {SpriteID.BUTLER_Interaction_CG, "Source/UI/Interaction/CG/butler"},
            {SpriteID.BUTLER_Interaction_CG_Eyes, "Source/UI/Interaction/CG/butler_closed"},
            {SpriteID.CALLIGRAPHY_Interaction_CG, "Source/UI/Interaction/CG/calligraphy"},
            {SpriteID.CALLIGRAPHY_Interaction_CG_Eyes, "Source/UI/Interaction/CG/calligraphy_closed"},
            {SpriteID.CHILDHOOD_Interaction_CG, "Source/UI/Interaction/CG/childhood"},
            {SpriteID.CHILDHOOD_Interaction_CG_Eyes, "Source/UI/Interaction/CG/childhood_closed"},
            {SpriteID.COUNCIL_Interaction_CG, "Source/UI/Interaction/CG/council"},
            {SpriteID.COUNCIL_Interaction_CG_Eyes, "Source/UI/Interaction/CG/council_closed"},
            {SpriteID.CRAMMER_Interaction_CG, "Source/UI/Interaction/CG/crammer"},
            {SpriteID.CRAMMER_Interaction_CG_Eyes, "Source/UI/Interaction/CG/crammer_closed"},
            {SpriteID.CUPID_Interaction_CG, "Source/UI/Interaction/CG/cupid"},
            {SpriteID.CUPID_Interaction_CG_Eyes, "Source/UI/Interaction/CG/cupid_closed"},
            {SpriteID.DELINQUENT_Interaction_CG, "Source/UI/Interaction/CG/delinquent"},
            {SpriteID.DELINQUENT_Interaction_CG_Eyes, "Source/UI/Interaction/CG/delinquent_closed"},
            {SpriteID.DOCSENSEI_Interaction_CG, "Source/UI/Interaction/CG/docsensei"},
            {SpriteID.DOCSENSEI_Interaction_CG_Eyes, "Source/UI/Interaction/CG/docsensei_closed"},
            {SpriteID.DRAMA_Interaction_CG, "Source/UI/Interaction/CG/drama"},
            {SpriteID.DRAMA_Interaction_CG_Eyes, "Source/UI/Interaction/CG/drama_closed"},
            {SpriteID.FESTIVAL_Interaction_CG, "Source/UI/Interaction/CG/festival"},
            {SpriteID.FESTIVAL_Interaction_CG_Eyes, "Source/UI/Interaction/CG/festival_closed"},
            {SpriteID.GAMER_Interaction_CG, "Source/UI/Interaction/CG/gamer"},
            {SpriteID.GAMER_Interaction_CG_Eyes, "Source/UI/Interaction/CG/gamer_closed"},
            {SpriteID.GOAT_Interaction_CG, "Source/UI/Interaction/CG/goat"},
            {SpriteID.GOAT_Interaction_CG_Eyes, "Source/UI/Interaction/CG/goat_closed"},
            {SpriteID.GOURMET_Interaction_CG, "Source/UI/Interaction/CG/gourmet"},
            {SpriteID.GOURMET_Interaction_CG_Eyes, "Source/UI/Interaction/CG/gourmet_closed"},
            {SpriteID.IDOL_Interaction_CG, "Source/UI/Interaction/CG/idol"},
            {SpriteID.IDOL_Interaction_CG_Eyes, "Source/UI/Interaction/CG/idol_closed"},
            {SpriteID.LAZY_Interaction_CG, "Source/UI/Interaction/CG/lazy"},
            {SpriteID.LAZY_Interaction_CG_Eyes, "Source/UI/Interaction/CG/lazy_closed"},
            {SpriteID.NERD_Interaction_CG, "Source/UI/Interaction/CG/nerd"},
            {SpriteID.NERD_Interaction_CG_Eyes, "Source/UI/Interaction/CG/nerd_closed"},
            {SpriteID.NINJA_Interaction_CG, "Source/UI/Interaction/CG/ninja"},
            {SpriteID.NINJA_Interaction_CG_Eyes, "Source/UI/Interaction/CG/ninja_closed"},
            {SpriteID.PLAYBOY_Interaction_CG, "Source/UI/Interaction/CG/playboy"},
            {SpriteID.PLAYBOY_Interaction_CG_Eyes, "Source/UI/Interaction/CG/playboy_closed"},
            {SpriteID.ROCKER_Interaction_CG, "Source/UI/Interaction/CG/rocker"},
            {SpriteID.ROCKER_Interaction_CG_Eyes, "Source/UI/Interaction/CG/rocker_closed"},
            {SpriteID.SCIENCE_Interaction_CG, "Source/UI/Interaction/CG/science"},
            {SpriteID.SCIENCE_Interaction_CG_Eyes, "Source/UI/Interaction/CG/science_closed"},
            {SpriteID.SENSEI_Interaction_CG, "Source/UI/Interaction/CG/sensei"},
            {SpriteID.SENSEI_Interaction_CG_Eyes, "Source/UI/Interaction/CG/sensei_closed"},
            {SpriteID.TEA_Interaction_CG, "Source/UI/Interaction/CG/tea_ceremony"},
            {SpriteID.TEA_Interaction_CG_Eyes, "Source/UI/Interaction/CG/tea_ceremony_closed"},
            {SpriteID.YOUNG_Interaction_CG, "Source/UI/Interaction/CG/young"},
            {SpriteID.YOUNG_Interaction_CG_Eyes, "Source/UI/Interaction/CG/young_closed"},

		};
		#endregion

		/// <summary>
		/// Empty: this pack maps no spritesheet IDs to paths.
		/// </summary>
		static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string>()
		{
		};

		/// <summary>
		/// Also empty, so no material paths belong to this pack.
		/// </summary>
		static readonly Dictionary<MaterialID, string> s_materialPathDictionary = new Dictionary<MaterialID, string>()
		{
		};

		/// <summary>
		/// Four bitten-cake stages; IDs 1 to 4 each map to the file with the same number in the
		/// mini game svg folder.
		/// </summary>
		static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>()
		{
            {SVGAssetID.CakeBitten_1, "Source/UI/Interaction/Mini Game/svg/dailyspecial_bitten_1"},
            {SVGAssetID.CakeBitten_2, "Source/UI/Interaction/Mini Game/svg/dailyspecial_bitten_2"},
            {SVGAssetID.CakeBitten_3, "Source/UI/Interaction/Mini Game/svg/dailyspecial_bitten_3"},
            {SVGAssetID.CakeBitten_4, "Source/UI/Interaction/Mini Game/svg/dailyspecial_bitten_4"},
		};


        /// <summary>
        /// Sets this pack's prefab and sprite ID bounds to the INTERACTION_START and
        /// INTERACTION_END members. It also creates empty caches for prefabs, sprites, spritesheets
        /// and SVG assets.
        /// </summary>
        public InteractionsResourceManager ()
		{
            m_startPrefabID = PrefabID.INTERACTION_START;
            m_endPrefabID = PrefabID.INTERACTION_END;
            m_startSpriteID = SpriteID.INTERACTION_START;
            m_endSpriteID = SpriteID.INTERACTION_END;

            m_prefabDictionary = new Dictionary<PrefabID, GameObject>();
            m_spriteDictionary = new Dictionary<SpriteID, Sprite>();
            m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();
            m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGImporter.SVGAsset>();
		}

		#region implemented abstract members of ResourceManager

		/// <summary>
		/// Identifies the pack this manager serves.
		/// </summary>
		public override ResourcePack GetResourcePack ()
		{
			return ResourcePack.Interaction;
		}

        // Prefab
        private Dictionary<PrefabID, GameObject> m_prefabDictionary;

        /// <summary>
        /// Path getters return the shared static dictionaries themselves, not copies, so any change
        /// made through them affects every instance.
        /// </summary>
        protected override Dictionary<PrefabID, string> GetPrefabPathDictionary()
        {
            return s_prefabPathDictionary;
        }

        /// <summary>
        /// Cache getters return this instance's dictionaries. After _Destroy, the prefab, sprite
        /// and spritesheet getters return null.
        /// </summary>
        protected override Dictionary<PrefabID, GameObject> GetPrefabDictionary()
        {
            return m_prefabDictionary;
        }

        // Sprite
        private Dictionary<SpriteID, Sprite> m_spriteDictionary;

        /// <summary>
        /// Sprite lookups use the 52-entry table above.
        /// </summary>
        protected override Dictionary<SpriteID, string> GetSpritePathDictionary()
        {
            return s_spritePathDictionary;
        }

        protected override Dictionary<SpriteID, Sprite> GetSpriteDictionary()
        {
            return m_spriteDictionary;
        }

        // Spritesheet
        private Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary;

        protected override Dictionary<SpritesheetID, string> GetSpritesheetPathDictionary()
        {
            return s_spritesheetPathDictionary;
        }

        protected override Dictionary<SpritesheetID, Sprite[]> GetSpritesheetDictionary()
        {
            return m_spritesheetDictionary;
        }

        // Material
        private Dictionary<MaterialID, Material> m_materialDictionary;

        protected override Dictionary<MaterialID, string> GetMaterialPathDictionary()
        {
            return s_materialPathDictionary;
        }

        protected override Dictionary<MaterialID, Material> GetMaterialDictionary()
        {
            return m_materialDictionary;
        }

        // SVG
        private Dictionary<SVGAssetID, SVGImporter.SVGAsset> m_svgAssetDictionary;

        /// <summary>
        /// SVG lookups cover only the four cake stages.
        /// </summary>
        protected override Dictionary<SVGAssetID, string> GetSVGAssetPathDictionary()
        {
            return s_svgAssetPathDictionary;
        }

        protected override Dictionary<SVGAssetID, SVGImporter.SVGAsset> GetSVGAssetDictionary()
        {
            return m_svgAssetDictionary;
        }

        /// <summary>
        /// Clearing before nulling means any other holder of the same dictionary reference, such as
        /// one obtained from a getter, also sees it empty. This releases the prefab, sprite and
        /// spritesheet caches; the static path tables stay intact for other instances.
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

		#endregion



	}
}
