/*
 * Supplies the ResourceManager base class with the lookup tables for the Main resource pack. The
 * tables map prefab and SVG asset IDs to resource path strings, and there are caches keyed by the
 * same IDs for loaded objects. The path tables are static and shared by every instance. The caches
 * are created per instance in the constructor. Each getter returns the same dictionary object
 * rather than a copy, so whatever the base class adds through a getter lands in these fields.
 * After _Destroy has run, the prefab, sprite and spritesheet getters return null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PRIRORA.Resource
{
    public class MainResourceManager : ResourceManager
    {
        public MainResourceManager()
        {
            // The start and end IDs go into base-class fields, recording this pack's MAIN_START
            // and MAIN_END bounds within each ID enum: for example, PrefabID.MAIN_START to
            // PrefabID.MAIN_END for prefabs.
            m_startPrefabID = PrefabID.MAIN_START;
            m_endPrefabID = PrefabID.MAIN_END;

            m_startSpriteID = SpriteID.MAIN_START;
            m_endSpriteID = SpriteID.MAIN_END;

            m_startSVGAssetID = SVGAssetID.MAIN_START;
            m_endSVGAssetID = SVGAssetID.MAIN_END;

            // Each cache starts empty, and every new manager gets its own set. This means loaded
            // objects are not shared between instances, unlike the static path tables.
            m_prefabDictionary = new Dictionary<PrefabID, GameObject>();
            m_spriteDictionary = new Dictionary<SpriteID, Sprite>();
            m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();
            m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGImporter.SVGAsset>();
        }

        public override ResourcePack GetResourcePack()
        {
            // Tags this manager as the Main pack. It is the only member here that names the pack
            // directly.
            return ResourcePack.Main;
        }

        #region PREFAB

        /// <summary>
        /// This is keyed by PrefabID with a relative resource path as the value. The collection
        /// initializer calls Add for each entry, so a repeated key throws when the type is first
        /// initialised, not when it is looked up. The field is readonly but the dictionary is still
        /// mutable and shared across instances, and the getter below hands out this one object.
        /// Most paths sit under Prefabs/, but the GAnalytics entry points to GAv3/GAv3, outside
        /// that folder.
        /// </summary>
        private static readonly Dictionary<PrefabID, string> s_prefabPathDictionary = new Dictionary<PrefabID, string>()
        {
            { PrefabID.AlbumRoot,        "Prefabs/Album Root" },
            { PrefabID.PhotoRoot,        "Prefabs/Photo Root" },
            { PrefabID.SenpaiRoot,       "Prefabs/Senpai Root" },
            { PrefabID.SalesRoot,        "Prefabs/Sales Root" },
            { PrefabID.ShopRoot,         "Prefabs/Shop Root" },
            { PrefabID.InventoryRoot,    "Prefabs/Inventory Root" },
            { PrefabID.ThemeRoot,        "Prefabs/Theme Root" },
            { PrefabID.CollectionRoot,   "Prefabs/Collection Root" },
            { PrefabID.AdPopUpRoot,      "Prefabs/AdRoot" },
            { PrefabID.NotesRoot,        "Prefabs/Notes Root" },
            { PrefabID.GenericRoot,      "Prefabs/Generic Root" },
            { PrefabID.CGEventRoot,      "Prefabs/cg event root" },
            { PrefabID.NoteEventRoot,    "Prefabs/note event root" },
            { PrefabID.GAnalytics,       "GAv3/GAv3" },
            { PrefabID.DailyRoot,        "Prefabs/Daily Root" },
            { PrefabID.ValentineRoot,    "Prefabs/Valen Root" },
            { PrefabID.ValentinePopupRoot, "Prefabs/valen popup root" },
            { PrefabID.ValentineInfoRoot, "Prefabs/name popup" },
            { PrefabID.AprilFoolsPopupRoot, "Prefabs/aprilfools popup root" },
        };

        /// <summary>
        /// This holds loaded prefab GameObjects for this instance, keyed by the same PrefabID
        /// values as the path table. It is reached through GetPrefabDictionary and set to null by
        /// _Destroy.
        /// </summary>
        private Dictionary<PrefabID, GameObject> m_prefabDictionary;

        /// <summary>
        /// Returns the shared static table itself, so changes made through the returned reference
        /// affect every MainResourceManager.
        /// </summary>
        protected override Dictionary<PrefabID, string> GetPrefabPathDictionary()
        {
            return s_prefabPathDictionary;
        }

        /// <summary>
        /// Returns the live instance cache, or null once _Destroy has run.
        /// </summary>
        protected override Dictionary<PrefabID, GameObject> GetPrefabDictionary()
        {
            return m_prefabDictionary;
        }

        #endregion // PREFAB

        #region SPRITE

        /// <summary>
        /// Holds no entries, so this pack registers no sprite paths. Any SpriteID looked up in it
        /// will not be found.
        /// </summary>
        private static readonly Dictionary<SpriteID, string> s_spritePathDictionary = new Dictionary<SpriteID, string>()
        {
            
        };

        /// <summary>
        /// Per-instance cache of loaded sprites, created in the constructor and set to null by
        /// _Destroy.
        /// </summary>
        private Dictionary<SpriteID, Sprite> m_spriteDictionary;

        protected override Dictionary<SpriteID, string> GetSpritePathDictionary()
        {
            return s_spritePathDictionary;
        }

        /// <summary>
        /// Returns the live cache, or null after _Destroy.
        /// </summary>
        protected override Dictionary<SpriteID, Sprite> GetSpriteDictionary()
        {
            return m_spriteDictionary;
        }

        #endregion // SPRITE

        #region SPRITESHEET

        /// <summary>
        /// Empty, so this pack registers no spritesheet paths.
        /// </summary>
        private static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string>()
        {
            
        };

        /// <summary>
        /// Each value is a Sprite array, so one SpritesheetID stands for a whole sheet of sprites
        /// rather than a single one.
        /// </summary>
        private Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary;

        protected override Dictionary<SpritesheetID, string> GetSpritesheetPathDictionary()
        {
            return s_spritesheetPathDictionary;
        }

        /// <summary>
        /// Returns the live cache, or null after _Destroy.
        /// </summary>
        protected override Dictionary<SpritesheetID, Sprite[]> GetSpritesheetDictionary()
        {
            return m_spritesheetDictionary;
        }

        #endregion // SPRITESHEET

        #region MATERIAL

        /// <summary>
        /// Empty, so this pack registers no material paths.
        /// </summary>
        private static readonly Dictionary<MaterialID, string> s_materialPathDictionary = new Dictionary<MaterialID, string>()
        {
        
        };

        private Dictionary<MaterialID, Material> m_materialDictionary;

        protected override Dictionary<MaterialID, string> GetMaterialPathDictionary()
        {
            return s_materialPathDictionary;
        }

        protected override Dictionary<MaterialID, Material> GetMaterialDictionary()
        {
            return m_materialDictionary;
        }

        #endregion // MATERIAL

        #region SVG

        /// <summary>
        /// Maps SVGAssetID to paths under Source/UI, grouped by UI area. As with the prefab table,
        /// a duplicated key throws during type initialisation. Many IDs come in pairs, such as a
        /// normal and a pressed image for the same button: DeleteButton and DeleteButtonPress map
        /// to btn_trash and btn_trash_pressed. The paths are passed on as written, including their
        /// casing, so renaming an asset means editing its string here.
        /// </summary>
        private static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>()
        {
            { SVGAssetID.WhiteDayGift,      "Source/UI/General/WhiteDay_Gift" },
            { SVGAssetID.WhiteDayRibbon,    "Source/UI/General/WhiteDay_Ribbon" },
            { SVGAssetID.ShopExchangeGem,   "Source/UI/General/exchange_gems" },
            { SVGAssetID.ShopExchangeCoin,  "Source/UI/General/exchange_coins" },
            { SVGAssetID.ValentineCircle,   "Source/UI/Valentines/selected_valentine" },
            { SVGAssetID.AprilPieCircle,   "Source/UI/AprilFools/_selected_victim" },
            { SVGAssetID.BackButtonPress,           "Source/UI/General/btn_back_pressed" },
            { SVGAssetID.BlueButtonPress,           "Source/UI/General/btn_blue_med_pressed" },
            { SVGAssetID.BlueLongButtonPress,       "Source/UI/General/btn_blue_large_pressed" },
            { SVGAssetID.RedButtonPress,            "Source/UI/General/btn_red_med_pressed" },
            { SVGAssetID.RedLongButton,             "Source/UI/General/btn_red_large" },
            { SVGAssetID.RedLongButtonPress,        "Source/UI/General/btn_red_large_pressed" },
            { SVGAssetID.MenuButtonPress,           "Source/UI/HUD/btn_menu_pressed" },
            { SVGAssetID.DeleteButton,              "Source/UI/Senpai List/Album/btn_trash" },
            { SVGAssetID.DeleteButtonPress,         "Source/UI/Senpai List/Album/btn_trash_pressed" },
            { SVGAssetID.IconGem,                   "Source/UI/General/icn_gem" },
            { SVGAssetID.IconCoin,                  "Source/UI/General/icn_coin" },
            { SVGAssetID.ArrowButtonPress,          "Source/UI/General/btn_arrow_pressed" },
            { SVGAssetID.FBButtonPress,             "Source/UI/General/btn_fb_pressed" },
            { SVGAssetID.FBLongButtonPress,         "Source/UI/General/btn_fb_long_pressed" },
            { SVGAssetID.FBPageButtonPress,         "Source/UI/FAQ/btn_fb_nms_pressed" },
            { SVGAssetID.TwitterButtonPress,        "Source/UI/General/btn_twitter_pressed" },
            { SVGAssetID.InventoryFrame,            "Source/UI/Inventory/frame_inventory" },
            { SVGAssetID.InventoryFrameInUse,       "Source/UI/Inventory/frame_inventory_inuse" },
            { SVGAssetID.InventoryFramePressed,     "Source/UI/Inventory/frame_inventory_pressed" },
            { SVGAssetID.CGFrame,                   "Source/UI/Collection/frame_cgalbum_empty" },
            { SVGAssetID.CGFramePressed,            "Source/UI/Collection/frame_cgalbum_filled" },
            { SVGAssetID.ShopFrame,                 "Source/UI/Shop/shop_paper" },
            { SVGAssetID.ShopFramePressed,          "Source/UI/Shop/shop_paper_pressed" },
            { SVGAssetID.SalesPanelFrame,           "Source/UI/Sales/board_sales_2" },
            { SVGAssetID.MenuLongButtonPress,       "Source/UI/Menu/btn_woodenboard_pressed" },
            { SVGAssetID.OblongButtonPress,         "Source/UI/General/btn_woodenoblong_pressed" },
            { SVGAssetID.ChangeButtonPress,         "Source/UI/Senpai List/List/btn_change_Pressed" },
            { SVGAssetID.ChickButton,               "Source/UI/Senpai List/List/btn_costume_chick" },
            { SVGAssetID.ChickButtonPress,          "Source/UI/Senpai List/List/btn_costume_chick_p" },
            { SVGAssetID.BunnyButton,               "Source/UI/Senpai List/List/btn_costume_bunny" },
            { SVGAssetID.BunnyButtonPress,          "Source/UI/Senpai List/List/btn_costume_bunny_p" },
            { SVGAssetID.OvalButtonPress,           "Source/UI/Senpai List/List/btn_oval_pressed" },
            { SVGAssetID.CollectionViewButtonPress, "Source/UI/Collection/btn_view_pressed" },
            { SVGAssetID.NameChangeButton,          "Source/UI/Senpai List/PopUp/area_nickname" },
            { SVGAssetID.NameChangeButtonPress,     "Source/UI/Senpai List/PopUp/area_nicknameboard" },
            { SVGAssetID.CGNextButtonPress,         "Source/UI/CG Text/svg/btn_next_cg_presed" },
            { SVGAssetID.EggBunnyHUD,               "Source/UI/Easter/btn_egg_bunny_HUD" },
            { SVGAssetID.EggBunnyHUDClicked,        "Source/UI/Easter/btn_egg_bunny_HUD_clicked" },
            { SVGAssetID.EggChickHUD,               "Source/UI/Easter/btn_egg_chick_HUD" },
            { SVGAssetID.EggChickHUDClicked,        "Source/UI/Easter/btn_egg_chick_HUD_clicked" },
            { SVGAssetID.ClosetCostumePress,        "Source/UI/Senpai List/Closet/icn_outfitt_clicked" },
            { SVGAssetID.ClosetHeadPress,           "Source/UI/Senpai List/Closet/icn_headgear_clicked" },
            { SVGAssetID.ClosetStarPress,           "Source/UI/Senpai List/Closet/icn_star_clicked" },
            { SVGAssetID.ClosetLongButtonPress,     "Source/UI/Senpai List/Closet/SenpaiList_tab_active" },
        };

        /// <summary>
        /// This holds loaded SVGImporter.SVGAsset objects, keyed by the same IDs as
        /// s_svgAssetPathDictionary. It is created in the constructor and returned by
        /// GetSVGAssetDictionary.
        /// </summary>
        private Dictionary<SVGAssetID, SVGImporter.SVGAsset> m_svgAssetDictionary;

        protected override Dictionary<SVGAssetID, string> GetSVGAssetPathDictionary()
        {
            return s_svgAssetPathDictionary;
        }

        protected override Dictionary<SVGAssetID, SVGImporter.SVGAsset> GetSVGAssetDictionary()
        {
            return m_svgAssetDictionary;
        }

        #endregion // SVG

        /// <summary>
        /// Clears the prefab, sprite and spritesheet caches, then sets each field to null. Clearing
        /// first matters because the getters hand out these same objects: any code still holding
        /// one of them sees it empty rather than still filled with loaded objects.
        /// </summary>
        protected override void _Destroy()
        {
            // The null checks make a repeat call to _Destroy do nothing for fields that are
            // already null, instead of throwing on Clear.
            if (m_prefabDictionary != null)
            {
                m_prefabDictionary.Clear();
                m_prefabDictionary = null;
            }

            if (m_spriteDictionary != null)
            {
                m_spriteDictionary.Clear();
                m_spriteDictionary = null;
            }

            if (m_spritesheetDictionary != null)
            {
                m_spritesheetDictionary.Clear();
                m_spritesheetDictionary = null;
            }
        }
    }
}
