/*
 * Supplies the item resource pack: fixed tables that map sprite and SVG asset IDs to load paths
 * for item art and for coffee bean and huffer images, and per-instance dictionaries that hold
 * loaded assets. The constructor sets the pack's item ID ranges and creates the caches. The
 * protected overrides hand each table and cache, by asset kind, to the base ResourceManager. The
 * prefab, spritesheet and material path tables have no entries here. _Destroy empties and releases
 * the prefab, sprite and spritesheet caches.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRORA.Resource
{

/// <summary>
/// Each path table is static and shared by every instance, while each cache dictionary belongs to
/// one instance, so two managers share paths but not loaded assets.
/// </summary>
public class ItemResourceManager : ResourceManager
{
    /// <summary>
    /// Stores the first and last prefab, sprite and SVG IDs of the item pack in base-class fields;
    /// no spritesheet or material range is set here.
    /// </summary>
    public ItemResourceManager ()
    {
        m_startPrefabID = PrefabID.ITEM_START;
        m_endPrefabID = PrefabID.ITEM_END;

        m_startSpriteID = SpriteID.ITEM_START;
        m_endSpriteID = SpriteID.ITEM_END;

		m_startSVGAssetID = SVGAssetID.ITEM_START;
		m_endSVGAssetID = SVGAssetID.ITEM_END;
        
        // The caches created here start empty. The static path tables are already built by the
        // time any instance exists.
        m_prefabDictionary = new Dictionary<PrefabID, GameObject>();
        m_spriteDictionary = new Dictionary<SpriteID, Sprite>();
        m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();
		m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGImporter.SVGAsset>();
	}

    //Paths to use to load PREFAB FROM RESOURCES. Free to modify and keep updated!
    private static readonly Dictionary<PrefabID, string> s_prefabPathDictionary = new Dictionary<PrefabID, string>()
    {
    };

    /// <summary>
    /// Prefab cache for this instance. The prefab path table above has no entries, so it gives no
    /// path for any PrefabID.
    /// </summary>
    private Dictionary<PrefabID, GameObject> m_prefabDictionary;

    //Paths to use to load SPRITE FROM RESOURCES. Free to modify and keep updated!
    private static readonly Dictionary<SpriteID, string> s_spritePathDictionary = new Dictionary<SpriteID, string>()
    {
        { SpriteID.Stuffed_Bear, "Source/PNG/Items/stuffed_bear" },
        { SpriteID.Reclining_Chair, "Source/PNG/Items/armchair_reclining" },
        { SpriteID.Guitar, "Source/PNG/Items/guitar" },
        { SpriteID.Grand_Piano, "Source/PNG/Items/piano" },
        { SpriteID.PC_Station, "Source/PNG/Items/pc-station-back" },
        { SpriteID.Fancy_Tea_Set, "Source/PNG/Items/teaset_fancy" },
        { SpriteID.Cute_Tea_Set, "Source/PNG/Items/teaset_cute" },
        { SpriteID.Traditional_Tea_Set, "Source/PNG/Items/teaset_traditional" },
        { SpriteID.White_Tea_Set, "Source/PNG/Items/teaset_white" },
        { SpriteID.Large_Bookshelf, "Source/PNG/Items/bookshelf_large" },
        { SpriteID.Small_Bookshelf, "Source/PNG/Items/bookshelf_small" },
        { SpriteID.Soft_Armchair, "Source/PNG/Items/armchair_soft" },
        { SpriteID.Leather_Armchair, "Source/PNG/Items/armchair_leather-03" },
        { SpriteID.Frilly_Armchair, "Source/PNG/Items/armchair_frilly" },
        { SpriteID.L_Sofa_Set, "Source/PNG/Items/sofa_L_Shaped" },
        { SpriteID.Pink_Sofa, "Source/PNG/Items/sofa_pink" },
        { SpriteID.Brown_Sofa, "Source/PNG/Items/sofa_brown" },

		{ SpriteID.Flower_Painting, "Source/PNG/Items/painting_flowers" },
        { SpriteID.Kanji_Painting, "Source/PNG/Items/painting_kanji" },
        { SpriteID.Painting_of_a_Lady, "Source/PNG/Items/painting_lady" },
        { SpriteID.Chocolate_Cookies, "Source/PNG/Items/chocochipcookies_plate" },
        { SpriteID.Buttermilk_Cookies, "Source/PNG/Items/buttermilkcookies_plate" },
        { SpriteID.Vanilla_Cupcakes, "Source/PNG/Items/cupcake_vanilla_plate" },
        { SpriteID.Chocolate_Cupcakes, "Source/PNG/Items/cupcake_chocolate_plate" },
        { SpriteID.Strawberry_Shortcake, "Source/PNG/Items/strawberry_shortcake_plate" },
        { SpriteID.Flower_Vase, "Source/PNG/Items/vase_flowers" },
        { SpriteID.Rose_Vase, "Source/PNG/Items/vase_rose_2" },
        { SpriteID.Bonsai_Plant, "Source/PNG/Items/bonsai_pot" },
        { SpriteID.Small_Orange_Tree, "Source/PNG/Items/orange_tree" },
        { SpriteID.Taiko_Drum, "Source/PNG/Items/taiko_drum" },
        { SpriteID.Pet_Cat, "Source/PNG/Items/pet_cat" },
        { SpriteID.Pet_Dog, "Source/PNG/Items/pet_dog" },
        { SpriteID.Pink_Frilly_Table_Cloth, "Source/PNG/Items/table_cloth_pink" },
        { SpriteID.Plain_Blue_Table_Cloth, "Source/PNG/Items/table_cloth_blue" },
        { SpriteID.Plain_White_Table_Cloth, "Source/PNG/Items/table_cloth_white" },
        { SpriteID.Chess_Set, "Source/PNG/Items/chess_set" },
        { SpriteID.Ice_Cream_Machine, "Source/PNG/Items/ice_cream_machine" },
        { SpriteID.Jukebox, "Source/PNG/Items/jukebox" },
        { SpriteID.Gumball_Machine, "Source/PNG/Items/gumball_machine" },
        { SpriteID.Brown_Pillow, "Source/PNG/Items/pillow_brown" },
        { SpriteID.Yellow_Pillow, "Source/PNG/Items/pillow_yellow" },
        { SpriteID.Fluffy_Pink_Pillow, "Source/PNG/Items/pillow_fluffy_pink" },
        { SpriteID.Mirror, "Source/PNG/Items/mirror" },
        { SpriteID.Basketball, "Source/PNG/Items/basketball" },
        { SpriteID.Pumpkin_Soup, "Source/PNG/Items/soup_pumpkin" },
        { SpriteID.Miso_Soup, "Source/PNG/Items/soup_miso" },
        { SpriteID.Chocolate_Cake, "Source/PNG/Items/chocolate_cake" },
        { SpriteID.Heart_Balloons, "Source/PNG/Items/heart_balloons" },
        { SpriteID.Heart_Couch_L, "Source/PNG/Items/heart_couch_L" },
        { SpriteID.Heart_Shaped_Cookies, "Source/PNG/Items/heart-shaped_cookies" },
        { SpriteID.Heart_Chocolates, "Source/PNG/Items/heart_chocolates" },
        { SpriteID.Teaset_Afternoon, "Source/PNG/Items/afternoon_teaset" },
        { SpriteID.White_Day_Chairs, "Source/PNG/Items/white_day_armchairs" },

        { SpriteID.AlpaccaToy, @"Source/PNG/Items/Alpaca-Stufftoy" },
        { SpriteID.FondueSet, @"Source/PNG/Items/FONDUE-03" },
        { SpriteID.VaseOfRoses, @"Source/PNG/Items/vase_of_roses" },
        { SpriteID.Monkey, @"Source/PNG/Items/banana-monkeystufftoy" },
        { SpriteID.BananaSplit, @"Source/PNG/Items/banana-split" },
        { SpriteID.BananaSofa, @"Source/PNG/Items/banana-sofa" },
        { SpriteID.EggChair, @"Source/PNG/Items/egg_chair" },
        { SpriteID.BigChickChair, @"Source/PNG/Items/big_chick_chair" },
        { SpriteID.ChocoBunny, @"Source/PNG/Items/choco_bunny_grass" },
        { SpriteID.EggBasket, @"Source/PNG/Items/egg_basket" },
        { SpriteID.Dango, @"Source/PNG/Items/dango" },
        { SpriteID.SakuraMochi, @"Source/PNG/Items/mochi" },
        { SpriteID.LuxuryBento, @"Source/PNG/Items/luxury-bento" },
        { SpriteID.TeaCeremony, @"Source/PNG/Items/tea-ceremony-set" },
        { SpriteID.Bush, @"Source/PNG/Items/bush" },
        { SpriteID.StrawberryParfait, @"Source/PNG/Items/strawberry-parfait" },
        { SpriteID.MatWithFood, @"Source/PNG/Items/big-mat" },
        { SpriteID.Basic_Beans, "Source/PNG/Kinds of Coffee/basic_beans_pack" },
        { SpriteID.Premium_Beans, "Source/PNG/Kinds of Coffee/premium_beans_pack" },
        { SpriteID.Gourmet_Beans, "Source/PNG/Kinds of Coffee/gourmet_beans_pack" },
        { SpriteID.Golden_Beans, "Source/PNG/Kinds of Coffee/golden_beans_pack" },
        { SpriteID.Magic_Beans, "Source/PNG/Kinds of Coffee/magic_beans_pack" },
        { SpriteID.Mega_Gourmet_Beans, "Source/PNG/Kinds of Coffee/megagourmet_beans_pack" },
        { SpriteID.Mega_Magic_Beans, "Source/PNG/Kinds of Coffee/megamagic_beans_pack" },

        { SpriteID.Basic_Huffer_FULL, "Source/PNG/Kinds of Coffee/_coffee states/basic_full" },
        { SpriteID.Premium_Huffer_FULL, "Source/PNG/Kinds of Coffee/_coffee states/premium_full" },
        { SpriteID.Gourmet_Huffer_FULL, "Source/PNG/Kinds of Coffee/_coffee states/gourmet_full" },
        { SpriteID.Golden_Huffer_FULL, "Source/PNG/Kinds of Coffee/_coffee states/golden_full" },
        { SpriteID.Magic_Huffer_FULL, "Source/PNG/Kinds of Coffee/_coffee states/magic_full" },

        { SpriteID.Basic_Huffer_HALF, "Source/PNG/Kinds of Coffee/_coffee states/basic_half" },
        { SpriteID.Premium_Huffer_HALF, "Source/PNG/Kinds of Coffee/_coffee states/premium_half" },
        { SpriteID.Gourmet_Huffer_HALF, "Source/PNG/Kinds of Coffee/_coffee states/gourmet_half" },
        { SpriteID.Golden_Huffer_HALF, "Source/PNG/Kinds of Coffee/_coffee states/golden_half" },
        { SpriteID.Magic_Huffer_HALF, "Source/PNG/Kinds of Coffee/_coffee states/magic_half" },

        { SpriteID.Basic_Huffer_NONE, "Source/PNG/Kinds of Coffee/_coffee states/basic_empty" },
        { SpriteID.Premium_Huffer_NONE, "Source/PNG/Kinds of Coffee/_coffee states/premium_empty" },
        { SpriteID.Gourmet_Huffer_NONE, "Source/PNG/Kinds of Coffee/_coffee states/gourmet_empty" },
        { SpriteID.Golden_Huffer_NONE, "Source/PNG/Kinds of Coffee/_coffee states/golden_empty" },
        { SpriteID.Magic_Huffer_NONE, "Source/PNG/Kinds of Coffee/_coffee states/magic_empty" },
    };

    /// <summary>
    /// Sprite cache for this instance. Keys in the path table above must stay unique: the
    /// collection initializer calls Add, so a repeated SpriteID throws during type initialization
    /// and makes the whole class unusable. Paths carry no file extension. The huffer NONE states
    /// point at files named empty, so SpriteID.Basic_Huffer_NONE maps to basic_empty. Only five
    /// huffer kinds, Basic to Magic, have FULL, HALF and NONE sprites, while all seven bean packs
    /// have one.
    /// </summary>
    private Dictionary<SpriteID, Sprite> m_spriteDictionary;

    //Paths to use to load SPRITESHEET FROM RESOURCES. Free to modify and keep updated!
    private static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string>()
    {
    };

    /// <summary>
    /// Spritesheet cache, paired with the empty spritesheet path table above.
    /// </summary>
    private Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary;

    //Paths to use to load MATERIAL FROM RESOURCES. Free to modify and keep updated!
    private static readonly Dictionary<MaterialID, string> s_materialPathDictionary = new Dictionary<MaterialID, string>()
    {
    };

    /// <summary>
    /// Material cache, paired with the empty material path table above.
    /// </summary>
    private Dictionary<MaterialID, Material> m_materialDictionary;

    //Paths to use to load SVGASSET FROM RESOURCES. Free to modify and keep updated!
    private static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>()
    {
        { SVGAssetID.Basic_Beans, "Source/Coffee/basic_beans_pack" },
        { SVGAssetID.Premium_Beans, "Source/Coffee/premium_beans_pack" },
        { SVGAssetID.Gourmet_Beans, "Source/Coffee/gourmet_beans_pack" },
        { SVGAssetID.Golden_Beans, "Source/Coffee/golden_beans_pack" },
        { SVGAssetID.Magic_Beans, "Source/Coffee/magic_beans_pack" },
        { SVGAssetID.Mega_Gourmet_Beans, "Source/Coffee/megagourmet_beans_pack" },
        { SVGAssetID.Mega_Magic_Beans, "Source/Coffee/megamagic_pack" },

        { SVGAssetID.Basic_Huffer_FULL, "Source/Coffee/_edited coffee/basic_full" },
        { SVGAssetID.Premium_Huffer_FULL, "Source/Coffee/_edited coffee/premium_full" },
        { SVGAssetID.Gourmet_Huffer_FULL, "Source/Coffee/_edited coffee/gourmet_full" },
        { SVGAssetID.Golden_Huffer_FULL, "Source/Coffee/_edited coffee/golden_full" },
        { SVGAssetID.Magic_Huffer_FULL, "Source/Coffee/_edited coffee/magic_full" },
        { SVGAssetID.Mega_Gourmet_Huffer_FULL, "Source/Coffee/_edited coffee/megagourmet_beans_huffer_full" },
        { SVGAssetID.Mega_Magic_Huffer_FULL, "Source/Coffee/_edited coffee/megamagic_beans_huffer_filled" },

        { SVGAssetID.Basic_Huffer_HALF, "Source/Coffee/_edited coffee/basic_half" },
        { SVGAssetID.Premium_Huffer_HALF, "Source/Coffee/_edited coffee/premium_half" },
        { SVGAssetID.Gourmet_Huffer_HALF, "Source/Coffee/_edited coffee/gourmet_half" },
        { SVGAssetID.Golden_Huffer_HALF, "Source/Coffee/_edited coffee/golden_half" },
        { SVGAssetID.Magic_Huffer_HALF, "Source/Coffee/_edited coffee/magic_half" },
        { SVGAssetID.Mega_Gourmet_Huffer_HALF, "Source/Coffee/_edited coffee/megagourmet_beans_huffer_half" },
        { SVGAssetID.Mega_Magic_Huffer_HALF, "Source/Coffee/_edited coffee/megamagic_beans_huffer_half" },

        { SVGAssetID.Basic_Huffer_NONE, "Source/Coffee/_edited coffee/basic_empty" },
        { SVGAssetID.Premium_Huffer_NONE, "Source/Coffee/_edited coffee/premium_empty" },
        { SVGAssetID.Gourmet_Huffer_NONE, "Source/Coffee/_edited coffee/gourmet_empty" },
        { SVGAssetID.Golden_Huffer_NONE, "Source/Coffee/_edited coffee/golden_empty" },
        { SVGAssetID.Magic_Huffer_NONE, "Source/Coffee/_edited coffee/magic_empty" },
        { SVGAssetID.Mega_Gourmet_Huffer_NONE, "Source/Coffee/_edited coffee/megagourmet_beans_huffer_empty" },
        { SVGAssetID.Mega_Magic_Huffer_NONE, "Source/Coffee/_edited coffee/megamagic_beans_huffer_empty" },
	};

	/// <summary>
	/// SVG cache. The SVG table above covers seven bean packs and, for seven huffer kinds including
	/// the two Mega ones, the FULL, HALF and NONE states, which makes 7 + 7 × 3 = 28 entries. The
	/// Mega huffer states therefore exist as SVG assets but not as sprites.
	/// </summary>
	private Dictionary<SVGAssetID, SVGImporter.SVGAsset> m_svgAssetDictionary;

    /// <summary>
    /// Tags this manager as the item pack.
    /// </summary>
    public override ResourcePack GetResourcePack()
    {
        return ResourcePack.Item;
    }

    /// <summary>
    /// Each Get...PathDictionary override returns a shared static table. Each Get...Dictionary
    /// override returns this instance's cache, which is null for the prefab, sprite and spritesheet
    /// kinds once _Destroy has run.
    /// </summary>
    protected override Dictionary<PrefabID, string> GetPrefabPathDictionary()
    {
        // Returns the same static object on every call, so a change made through it reaches every
        // ItemResourceManager.
        return s_prefabPathDictionary;
    }

    protected override Dictionary<PrefabID, GameObject> GetPrefabDictionary()
    {
        // Returns the live cache rather than a copy, so entries a caller adds are kept for later
        // lookups.
        return m_prefabDictionary;
    }

    protected override Dictionary<SpriteID, string> GetSpritePathDictionary()
    {
        return s_spritePathDictionary;
    }

    protected override Dictionary<SpriteID, Sprite> GetSpriteDictionary()
    {
        return m_spriteDictionary;
    }

    protected override Dictionary<SpritesheetID, string> GetSpritesheetPathDictionary()
    {
        return s_spritesheetPathDictionary;
    }

    protected override Dictionary<SpritesheetID, Sprite[]> GetSpritesheetDictionary()
    {
        return m_spritesheetDictionary;
    }

    protected override Dictionary<MaterialID, string> GetMaterialPathDictionary()
    {
        return s_materialPathDictionary;
    }

    protected override Dictionary<MaterialID, Material> GetMaterialDictionary()
    {
        return m_materialDictionary;
    }

    protected override Dictionary<SVGAssetID, string> GetSVGAssetPathDictionary()
    {
        return s_svgAssetPathDictionary;
    }

    protected override Dictionary<SVGAssetID, SVGImporter.SVGAsset> GetSVGAssetDictionary()
    {
        return m_svgAssetDictionary;
    }

    /// <summary>
    /// Empties and drops the prefab, sprite and spritesheet caches. The null checks make a repeat
    /// call do nothing, and afterwards the matching Get...Dictionary overrides return null.
    /// </summary>
    protected override void _Destroy()
    {
        if (m_prefabDictionary != null)
        {
            // Clearing before nulling empties the dictionary object itself, so any other holder of
            // the same reference also sees it empty.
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

} //namespace PRIRORA.Resource
