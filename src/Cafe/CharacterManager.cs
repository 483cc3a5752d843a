/*
 * Builds the fixed roster of 26 senpai when initialized and publishes itself through a static
 * instance. _Initialize first stores the instance, then fills the list with one Character per
 * senpai in character-index order, using _HeadGear to turn each flat run of face assets into four
 * head-gear slots. The animation name arrays here, the roster, and GameDatabase's per-senpai
 * tables all use the same character index. Reordering or inserting a senpai means changing all of
 * them together. Two more lists of senpai start empty and are handed out live through their
 * getters.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the senpai: their fixed traits and, through Character, their saved state; GameManager creates it.
/// </summary>
public class CharacterManager : Manager
{
    #region Enums & Constant Values
    // character index of the senpai that the code names
    public enum SenpaiID
    {
        /// <summary>
        /// The value must stay equal to the index passed to Katori's row in _Initialize, 22,
        /// because it is used like any other character index into the per-senpai arrays.
        /// </summary>
        S_HAZE = 22   // Katori
    }

    /// <summary>
    /// Equals the number of Character rows built in _Initialize, the length of both animation name
    /// arrays here, and the number of rows in GameDatabase's preference table; GameDatabase also
    /// sizes CHAR_ANIM with it. Adding a senpai means raising this and extending each of those
    /// tables, or lookups by the new index go out of range.
    /// </summary>
    public const int MAX_NUM_SENPAI = 26;

    /// <summary>
    /// Entry i belongs to the senpai with character index i, and the name prefixes follow the
    /// roster's prefabs: index 0 (Nerd_Senpai) gets NerdIdle and index 25 (Ninja_Senpai) gets
    /// NinjaIdle. readonly fixes only the array reference, so any caller can still overwrite an
    /// element.
    /// </summary>
    public static readonly string[] m_characterIdleAnimation =
    {
        "NerdIdle", "YoungIdle", "LazyIdle", "ArtIdle", "MatsuriIdle", "ScienceIdle", "GamerIdle",
        "GourmetIdle", "DelinquentIdle", "BasketballIdle", "DramaIdle", "GoatIdle", "CalligraphyIdle", "ButlerIdle",
        "CouncilIdle", "CrammerIdle", "IdolIdle", "RockerIdle", "SenseiIdle", "ChildhoodIdle", "InfirmaryIdle",
        "PlayboyIdle", "CupidIdle", "TeaIdle", "ArcheryIdle", "NinjaIdle",
    };

    // played on his favorite item
    public static readonly string[] m_characterSpecialAnimation =
    {
        "NerdSpecial", "YoungSpecial", "LazySpecial", "ArtSpecial", "MatsuriSpecial", "ScienceSpecial", "GamerSpecial",
        "GourmetSpecial", "DelinquentSpecial", "BasketballSpecial", "DramaSpecial", "GoatSpecial", "CalligraphySpecial", "ButlerSpecial",
        "CouncilSpecial", "CrammerSpecial", "IdolSpecial", "RockerSpecial", "SenseiSpecial", "ChildhoodSpecial", "InfirmarySpecial",
        "PlayboySpecial", "CupidSpecial", "TeaSpecial", "ArcherySpecial", "NinjaSpecial",
    };
    #endregion

    #region Class Members & Accessors
    /// <summary>
    /// Null until _Initialize runs; a second initialization replaces it with the newer manager.
    /// </summary>
    private static CharacterManager s_instance = null;
    public static CharacterManager Instance
    {
        get { return s_instance; }
    }

    /// <summary>
    /// Null until _Initialize assigns it, so CharacterList returns null and GetCharacterFromIndex
    /// throws if either is used earlier.
    /// </summary>
    private List<Character> m_characterList;
    /// <summary>
    /// Unlike the main list, both short lists are created with the manager, so their getters never
    /// return null, even before _Initialize.
    /// </summary>
    private List<Character> m_characterShortListA = new List<Character>();
    private List<Character> m_characterShortListB = new List<Character>();

    /// <summary>
    /// Returns the live list, not a copy; a caller that inserts, removes or reorders entries breaks
    /// the rule that a Character's position equals its character index.
    /// </summary>
    public List<Character> CharacterList
    {
        get { return m_characterList; }
    }

    // senpai who may come to side A (B) of the café
    public List<Character> CharacterShortListA
    {
        // Hands out the list itself, so whatever one caller adds or removes is what every later
        // caller sees.
        get { return m_characterShortListA; }
    }

    /// <summary>
    /// Kept separate from side A's list, and nothing in this class stops one senpai from being in
    /// both lists or in neither.
    /// </summary>
    public List<Character> CharacterShortListB
    {
        get { return m_characterShortListB; }
    }
    #endregion

    #region Class Methods
    /// <summary>
    /// param is not read. In the rows built here, power level follows rarity (Common 150, Uncommon
    /// 100, Rare 50). Each favorite item equals the first entry of that senpai's row in
    /// GameDatabase's preference table, for example 9 for Shiro and 50 for Katori. Keep the two in
    /// step when editing either one.
    /// </summary>
    protected override void _Initialize(params object[] param)
    {
        // The instance is stored before the roster exists, so for the rest of this call Instance
        // is non-null while CharacterList is still null. The list is assigned only after its whole
        // initializer has run.
        s_instance = this;

        // index, name, rarity, power level, favorite item, coffee preference, outfits, head gear
        m_characterList = new List<Character>
        {
            new Character(0, "Shiro", Character.Rarity.Common, 150, 9, 0,
                new PrefabID[] { PrefabID.Nerd_Senpai, PrefabID.Nerd_Senpai_Casual1, PrefabID.Nerd_Senpai_Hanami },
                _HeadGear(SVGAssetID.Nerd_Senpai_FACE, SVGAssetID.Nerd_Senpai_FACE_BowlHat, SVGAssetID.Nerd_Senpai_FACE_HairClip, SVGAssetID.Nerd_Senpai_FACE_BunnyEars)),
            new Character(1, "Minato", Character.Rarity.Common, 150, 38, 1,
                new PrefabID[] { PrefabID.Young_Senpai, PrefabID.Young_Senpai_Bunny, PrefabID.Young_Senpai_Casual1, PrefabID.Young_Senpai_Hanami },
                _HeadGear(SVGAssetID.Young_Senpai_FACE, SVGAssetID.Young_Senpai_FACE_PropellerHat, SVGAssetID.Young_Senpai_FACE_SidePony, SVGAssetID.Young_Senpai_FACE_BunnyEars)),
            new Character(2, "Shinomiya", Character.Rarity.Common, 150, 1, 0,
                new PrefabID[] { PrefabID.Lazy_Senpai, PrefabID.Lazy_Senpai_Casual1, PrefabID.Lazy_Senpai_LongCoat },
                _HeadGear(SVGAssetID.Lazy_Senpai_FACE, SVGAssetID.Lazy_Senpai_FACE_CatEars, SVGAssetID.Lazy_Senpai_FACE_Beanie, SVGAssetID.Lazy_Senpai_FACE_BunnyEars)),
            new Character(3, "Kusakabe", Character.Rarity.Common, 150, 17, 2,
                new PrefabID[] { PrefabID.Art_Club_Senpai, PrefabID.Art_Club_Senpai_Uniform, PrefabID.Art_Club_Senpai_Casual1 },
                _HeadGear(SVGAssetID.Art_Club_Senpai_FACE, SVGAssetID.Art_Club_Senpai_FACE_NoBeret, SVGAssetID.Art_Club_Senpai_FACE_Beanie, SVGAssetID.Art_Club_Senpai_FACE_BunnyEars)),
            new Character(4, "Ryuu", Character.Rarity.Common, 150, 29, 1,
                new PrefabID[] { PrefabID.Matsuri_Senpai, PrefabID.Matsuri_Senpai_Uniform, PrefabID.Matsuri_Senpai_Casual1 },
                _HeadGear(SVGAssetID.Matsuri_Senpai_FACE, SVGAssetID.Matsuri_Senpai_FACE_NoHeadBand, SVGAssetID.Matsuri_Senpai_FACE_HairClip, SVGAssetID.Matsuri_Senpai_FACE_BunnyEars)),
            new Character(5, "Aikawa", Character.Rarity.Common, 150, 36, 2,
                new PrefabID[] { PrefabID.Science_Lab_Senpai, PrefabID.Science_Lab_Senpai_Uniform, PrefabID.Science_Lab_Senpai_Casual1 },
                _HeadGear(SVGAssetID.Science_Lab_Senpai_FACE, SVGAssetID.Science_Lab_Senpai_FACE_NoGoggles, SVGAssetID.Science_Lab_Senpai_FACE_Glasses, SVGAssetID.Science_Lab_Senpai_FACE_BunnyEars)),
            new Character(6, "Kaoru", Character.Rarity.Common, 150, 4, 0,
                new PrefabID[] { PrefabID.Gamer_Senpai, PrefabID.Gamer_Senpai_Casual1, PrefabID.Gamer_Senpai_Hanami },
                _HeadGear(SVGAssetID.Gamer_Senpai_FACE, SVGAssetID.Gamer_Senpai_FACE_NoHeadPhones, SVGAssetID.Gamer_Senpai_FACE_PonyTail, SVGAssetID.Gamer_Senpai_FACE_BunnyEars)),
            new Character(7, "Isumi", Character.Rarity.Common, 150, 24, 2,
                new PrefabID[] { PrefabID.Gourmet_Club_Senpai, PrefabID.Gourmet_Club_Senpai_Apron2, PrefabID.Gourmet_Club_Senpai_Chef },
                _HeadGear(SVGAssetID.Gourmet_Club_Senpai_FACE, SVGAssetID.Gourmet_Club_Senpai_FACE_NoChefHat, SVGAssetID.Gourmet_Club_Senpai_FACE_Beret, SVGAssetID.Gourmet_Club_Senpai_FACE_BunnyEars)),
            new Character(8, "Italian", Character.Rarity.Uncommon, 100, 31, 3,
                new PrefabID[] { PrefabID.Delinquent_Senpai, PrefabID.Delinquent_Senpai_Chick, PrefabID.Delinquent_Senpai_Uniform, PrefabID.Delinquent_Senpai_Suit },
                _HeadGear(SVGAssetID.Delinquent_Senpai_FACE, SVGAssetID.Delinquent_Senpai_FACE_EarPierce, SVGAssetID.Delinquent_Senpai_FACE_BaseballCap, SVGAssetID.Delinquent_Senpai_FACE_BunnyEars, SVGAssetID.Delinquent_Senpai_SPECIALFACE, SVGAssetID.Delinquent_Senpai_SPECIALFACE_EarPierce, SVGAssetID.Delinquent_Senpai_SPECIALFACE_BaseballCap, SVGAssetID.Delinquent_Senpai_SPECIALFACE_BunnyEars)),
            new Character(9, "1U", Character.Rarity.Common, 150, 43, 1,
                new PrefabID[] { PrefabID.Basketball_Captain_Senpai, PrefabID.Basketball_Captain_Senpai_Uniform, PrefabID.Basketball_Captain_Senpai_Casual1 },
                _HeadGear(SVGAssetID.Basketball_Captain_Senpai_FACE, SVGAssetID.Basketball_Captain_Senpai_FACE_BaseballCap, SVGAssetID.Basketball_Captain_Senpai_FACE_DogEars, SVGAssetID.Basketball_Captain_Senpai_FACE_BunnyEars)),
            new Character(10, "Hakaze", Character.Rarity.Uncommon, 100, 42, 4,
                new PrefabID[] { PrefabID.Drama_Club_Senpai, PrefabID.Drama_Club_Senpai_Uniform, PrefabID.Drama_Club_Senpai_Casual1 },
                _HeadGear(SVGAssetID.Drama_Club_Senpai_FACE, SVGAssetID.Drama_Club_Senpai_FACE_NoCrown, SVGAssetID.Drama_Club_Senpai_FACE_PaperBoyCap, SVGAssetID.Drama_Club_Senpai_FACE_BunnyEars)),
            new Character(11, "Eugeo", Character.Rarity.Rare, 50, 28, 3,
                new PrefabID[] { PrefabID.Goat_Senpai, PrefabID.Goat_Senpai_GoatBody, PrefabID.Goat_Senpai_Casual1 },
                _HeadGear(SVGAssetID.Goat_Senpai_FACE, SVGAssetID.Goat_Senpai_FACE_FlowerClip, SVGAssetID.Goat_Senpai_FACE_SweatBand, SVGAssetID.Goat_Senpai_FACE_BunnyEars, SVGAssetID.Goat_Senpai_SPECIALFACE, SVGAssetID.Goat_Senpai_SPECIALFACE_FlowerClip, SVGAssetID.Goat_Senpai_SPECIALFACE_SweatBand, SVGAssetID.Goat_Senpai_SPECIALFACE_BunnyEars)),
            new Character(12, "Hanadagin", Character.Rarity.Uncommon, 100, 18, 2,
                new PrefabID[] { PrefabID.Calligraphy_Club_Senpai, PrefabID.Calligraphy_Club_Senpai_Uniform, PrefabID.Calligraphy_Club_Senpai_Casual1 },
                _HeadGear(SVGAssetID.Calligraphy_Club_Senpai_FACE, SVGAssetID.Calligraphy_Club_Senpai_FACE_HairDown, SVGAssetID.Calligraphy_Club_Senpai_FACE_FlowerHair, SVGAssetID.Calligraphy_Club_Senpai_FACE_BunnyEars)),
            new Character(13, "Fujoushi", Character.Rarity.Uncommon, 100, 5, 4,
                new PrefabID[] { PrefabID.Butler_Senpai, PrefabID.Butler_Senpai_Uniform, PrefabID.Butler_Senpai_Casual1 },
                _HeadGear(SVGAssetID.Butler_Senpai_FACE, SVGAssetID.Butler_Senpai_FACE_GoldMonocle, SVGAssetID.Butler_Senpai_FACE_TopHat, SVGAssetID.Butler_Senpai_FACE_BunnyEars)),
            new Character(14, "Tsukishima", Character.Rarity.Uncommon, 100, 35, 3,
                new PrefabID[] { PrefabID.Student_Council_President_Senpai, PrefabID.Student_Council_President_Senpai_Casual1, PrefabID.Student_Council_President_Senpai_Fencing },
                _HeadGear(SVGAssetID.Student_Council_President_Senpai_FACE, SVGAssetID.Student_Council_President_Senpai_FACE_CatEars, SVGAssetID.Student_Council_President_Senpai_FACE_NoGlasses, SVGAssetID.Student_Council_President_Senpai_FACE_BunnyEars)),
            new Character(15, "Sendou", Character.Rarity.Uncommon, 100, 10, 5,
                new PrefabID[] { PrefabID.Crammer_Senpai, PrefabID.Crammer_Senpai_Suit, PrefabID.Crammer_Senpai_Sweater },
                _HeadGear(SVGAssetID.Crammer_Senpai_FACE, SVGAssetID.Crammer_Senpai_FACE_ExtraFocusMode, SVGAssetID.Crammer_Senpai_FACE_ThickRimmedGlasses, SVGAssetID.Crammer_Senpai_FACE_BunnyEars, SVGAssetID.Crammer_Senpai_SPECIALFACE, SVGAssetID.Crammer_Senpai_SPECIALFACE_ExtraFocusMode, SVGAssetID.Crammer_Senpai_SPECIALFACE_ThickRimmedGlasses, SVGAssetID.Crammer_Senpai_SPECIALFACE_BunnyEars)),
            new Character(16, "Suzuna", Character.Rarity.Uncommon, 100, 41, 4,
                new PrefabID[] { PrefabID.Idol_Senpai, PrefabID.Idol_Senpai_Uniform, PrefabID.Idol_Senpai_Casual1 },
                _HeadGear(SVGAssetID.Idol_Senpai_FACE, SVGAssetID.Idol_Senpai_FACE_DisguisedMode, SVGAssetID.Idol_Senpai_FACE_Beanie, SVGAssetID.Idol_Senpai_FACE_BunnyEars)),
            new Character(17, "Ritsu", Character.Rarity.Uncommon, 100, 2, 5,
                new PrefabID[] { PrefabID.Rocker_Senpai, PrefabID.Rocker_Senpai_Casual1, PrefabID.Rocker_Senpai_Uniform },
                _HeadGear(SVGAssetID.Rocker_Senpai_FACE, SVGAssetID.Rocker_Senpai_FACE_Bonnet, SVGAssetID.Rocker_Senpai_FACE_HairDown, SVGAssetID.Rocker_Senpai_FACE_BunnyEars)),
            new Character(18, "Jouga", Character.Rarity.Rare, 50, 3, 5,
                new PrefabID[] { PrefabID.Sensei_Senpai, PrefabID.Sensei_Senpai_Barista, PrefabID.Sensei_Senpai_Casual1 },
                _HeadGear(SVGAssetID.Sensei_Senpai_FACE, SVGAssetID.Sensei_Senpai_FACE_CatEars, SVGAssetID.Sensei_Senpai_FACE_Glasses, SVGAssetID.Sensei_Senpai_FACE_BunnyEars)),
            new Character(19, "Mizushima", Character.Rarity.Common, 150, 0, 1,
                new PrefabID[] { PrefabID.Childhood_Friend_Senpai, PrefabID.Childhood_Friend_Senpai_Casual1, PrefabID.Childhood_Friend_Senpai_Hanami },
                _HeadGear(SVGAssetID.Childhood_Friend_Senpai_FACE, SVGAssetID.Childhood_Friend_Senpai_FACE_PaperBoyCap, SVGAssetID.Childhood_Friend_Senpai_FACE_DogEars, SVGAssetID.Childhood_Friend_Senpai_FACE_BunnyEars)),
            new Character(20, "Rokuhara", Character.Rarity.Rare, 50, 7, 6,
                new PrefabID[] { PrefabID.Infirmary_Sensei, PrefabID.Infirmary_Sensei_Casual1, PrefabID.Infirmary_Sensei_Doctor },
                _HeadGear(SVGAssetID.Infirmary_Sensei_FACE, SVGAssetID.Infirmary_Sensei_FACE_NurseCap, SVGAssetID.Infirmary_Sensei_FACE_SunHat, SVGAssetID.Infirmary_Sensei_FACE_BunnyEars)),
            new Character(21, "Hokuto", Character.Rarity.Rare, 50, 26, 3,
                new PrefabID[] { PrefabID.Playboy_Senpai, PrefabID.Playboy_Senpai_Casual1, PrefabID.Playboy_Senpai_Suit },
                _HeadGear(SVGAssetID.Playboy_Senpai_FACE, SVGAssetID.Playboy_Senpai_FACE_PonyTail, SVGAssetID.Playboy_Senpai_FACE_FlowerBand, SVGAssetID.Playboy_Senpai_FACE_BunnyEars)),
            new Character(22, "Katori", Character.Rarity.Rare, 50, 50, 4,
                new PrefabID[] { PrefabID.Cupid_Senpai, PrefabID.Cupid_Senpai_Casual1, PrefabID.Cupid_Senpai_Suit },
                _HeadGear(SVGAssetID.Cupid_Senpai_FACE, SVGAssetID.Cupid_Senpai_FACE_WingsHeadBand, SVGAssetID.Cupid_Senpai_FACE_FlowerCrown, SVGAssetID.Cupid_Senpai_FACE_BunnyEars)),
            new Character(23, "Mutsumi", Character.Rarity.Rare, 50, 66, 5,
                new PrefabID[] { PrefabID.Tea_Senpai, PrefabID.Tea_Senpai_Uniform, PrefabID.Tea_Senpai_Casual },
                _HeadGear(SVGAssetID.Tea_Senpai_FACE, SVGAssetID.Tea_Senpai_OniMask, SVGAssetID.Tea_Senpai_Ornament, SVGAssetID.Tea_Senpai_BunnyEars)),
            new Character(24, "Sousuke", Character.Rarity.Rare, 50, 64, 6,
                new PrefabID[] { PrefabID.Archery_Senpai, PrefabID.Archery_Senpai_Uniform, PrefabID.Archery_Senpai_Casual },
                _HeadGear(SVGAssetID.Archery_Senpai_FACE, SVGAssetID.Archery_Senpai_Circlet, SVGAssetID.Archery_Senpai_Glasses, SVGAssetID.Archery_Senpai_BunnyEars)),
            new Character(25, "Kei", Character.Rarity.Rare, 50, 67, 6,
                new PrefabID[] { PrefabID.Ninja_Senpai, PrefabID.Ninja_Senpai_Uniform, PrefabID.Ninja_Senpai_Casual },
                _HeadGear(SVGAssetID.Ninja_Senpai_FACE, SVGAssetID.Ninja_Senpai_NoMask, SVGAssetID.Ninja_Senpai_KitsuneMask, SVGAssetID.Ninja_Senpai_BunnyEars)),
        };
    }

    /// <summary>
    /// Rows are added in the order 0 to 25, so list position and character index agree. An index
    /// outside 0..25 throws ArgumentOutOfRangeException.
    /// </summary>
    public Character GetCharacterFromIndex(int index)
    {
        return m_characterList[index];
    }

    // [base face, head gear 1, head gear 2, bunny ears], each with his special face after it when he has one
    private static SVGAssetID[][] _HeadGear(params SVGAssetID[] ids)
    {
        // Expects exactly four ids or exactly eight. With eight, slot i pairs ids[i] with ids[i +
        // 4], so for Italian slot 0 is {FACE, SPECIALFACE} and slot 3 is {BunnyEars,
        // SPECIALFACE_BunnyEars}. With four, each slot holds one id. Fewer than four ids, or five
        // to seven, indexes past the array and throws IndexOutOfRangeException; ids after the
        // eighth are ignored.
        SVGAssetID[][] headGear = new SVGAssetID[4][];
        for (int i = 0; i < headGear.Length; ++i)
        {
            // The length test is made once per call, so a senpai has a special face in every slot
            // or in none. The three rows that pass eight ids, character indexes 8, 11 and 15, are
            // the keys of GameDatabase.SPECIALFACES.
            headGear[i] = ids.Length > 4 ? new SVGAssetID[] { ids[i], ids[i + 4] } : new SVGAssetID[] { ids[i] };
        }
        // Always four slots, in the order base face, head gear 1, head gear 2, bunny ears.
        return headGear;
    }
    #endregion
}
