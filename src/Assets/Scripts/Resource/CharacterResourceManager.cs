/*
 * Supplies the character resource pack's lookup tables to the ResourceManager base class. Static
 * tables map prefab, CG sprite and SVG asset IDs to path strings, and per-instance dictionaries
 * keyed by the same IDs hold the matching Unity or SVGImporter objects. The constructor records
 * each ID enum's character sub-range in inherited fields and creates the object dictionaries. The
 * protected Get overrides then return those exact dictionary instances rather than copies, so
 * anything written through them lands in this object's fields. _Destroy empties and drops the
 * prefab, sprite and spritesheet dictionaries, after which their getters return null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PRIRORA.Resource
{
    /// <summary>
    /// Holds no loading logic of its own: every member either fills a table or returns one through
    /// an override, so a new character asset needs only a new enum value plus an entry in the
    /// matching path table.
    /// </summary>
    public class CharacterResourceManager : ResourceManager
    {
        /// <summary>
        /// Prefab ID to path table, built once per AppDomain by a static initializer and shared by
        /// every instance. Each key and path is written out by hand, so the path is not derived
        /// from the enum name; for example PrefabID.Nerd_Senpai gives
        /// "Prefabs/Characters/Character_Nerd". The collection initializer calls Add, so a key
        /// listed twice throws ArgumentException while the type initializes, and that surfaces as a
        /// TypeInitializationException the first time the class is touched. readonly fixes only the
        /// reference: the dictionary itself stays mutable, and a change made through
        /// GetPrefabPathDictionary would affect all instances.
        /// </summary>
        static readonly Dictionary<PrefabID, string> s_prefabPathDictionary = new Dictionary<PrefabID, string>
        {
            {PrefabID.Nerd_Senpai, "Prefabs/Characters/Character_Nerd" },
            {PrefabID.Nerd_Senpai_Casual1, "Prefabs/Characters/Character_Nerd_Casual" },
            {PrefabID.Nerd_Senpai_Hanami, "Prefabs/Characters/Character_Nerd_Hanami" },
            {PrefabID.Young_Senpai, "Prefabs/Characters/Character_Young" },
            {PrefabID.Young_Senpai_Casual1, "Prefabs/Characters/Character_Young_Casual" },
            {PrefabID.Young_Senpai_Hanami, "Prefabs/Characters/Character_Young_Hanami" },
            {PrefabID.Lazy_Senpai, "Prefabs/Characters/Character_Lazy" },
            {PrefabID.Lazy_Senpai_Casual1, "Prefabs/Characters/Character_Lazy_Casual" },
            {PrefabID.Lazy_Senpai_LongCoat, "Prefabs/Characters/Character_Lazy_LongCoat" },
            {PrefabID.Art_Club_Senpai, "Prefabs/Characters/Character_Art" },
            {PrefabID.Art_Club_Senpai_Uniform, "Prefabs/Characters/Character_Art_Uniform" },
            {PrefabID.Art_Club_Senpai_Casual1, "Prefabs/Characters/Character_Art_Casual" },
            {PrefabID.Matsuri_Senpai, "Prefabs/Characters/Character_Matsuri" },
            {PrefabID.Matsuri_Senpai_Uniform, "Prefabs/Characters/Character_Matsuri_Uniform" },
            {PrefabID.Matsuri_Senpai_Casual1, "Prefabs/Characters/Character_Matsuri_Casual" },
            {PrefabID.Science_Lab_Senpai, "Prefabs/Characters/Character_Science" },
            {PrefabID.Science_Lab_Senpai_Uniform, "Prefabs/Characters/Character_Science_Uniform" },
            {PrefabID.Science_Lab_Senpai_Casual1, "Prefabs/Characters/Character_Science_Casual" },
            {PrefabID.Gamer_Senpai, "Prefabs/Characters/Character_Gamer" },
            {PrefabID.Gamer_Senpai_Casual1, "Prefabs/Characters/Character_Gamer_Casual" },
            {PrefabID.Gamer_Senpai_Hanami, "Prefabs/Characters/Character_Gamer_Hanami" },
            {PrefabID.Gourmet_Club_Senpai, "Prefabs/Characters/Character_Gourmet" },
            {PrefabID.Gourmet_Club_Senpai_Apron2, "Prefabs/Characters/Character_Gourmet_Apron" },
            {PrefabID.Gourmet_Club_Senpai_Chef, "Prefabs/Characters/Character_Gourmet_Chef" },
            {PrefabID.Delinquent_Senpai, "Prefabs/Characters/Character_Delinquent" },
            {PrefabID.Delinquent_Senpai_Uniform, "Prefabs/Characters/Character_Delinquent_Uniform" },
            {PrefabID.Delinquent_Senpai_Suit, "Prefabs/Characters/Character_Delinquent_Suit" },
            {PrefabID.Basketball_Captain_Senpai, "Prefabs/Characters/Character_Basketball" },
            {PrefabID.Basketball_Captain_Senpai_Uniform, "Prefabs/Characters/Character_Basketball_Uniform" },
            {PrefabID.Basketball_Captain_Senpai_Casual1, "Prefabs/Characters/Character_Basketball_Casual" },
            {PrefabID.Drama_Club_Senpai, "Prefabs/Characters/Character_Drama" },
            {PrefabID.Drama_Club_Senpai_Uniform, "Prefabs/Characters/Character_Drama_Uniform" },
            {PrefabID.Drama_Club_Senpai_Casual1, "Prefabs/Characters/Character_Drama_Casual" },
            {PrefabID.Goat_Senpai, "Prefabs/Characters/Character_Goat" },
            {PrefabID.Goat_Senpai_GoatBody, "Prefabs/Characters/Character_Goat_Goat" },
            {PrefabID.Goat_Senpai_Casual1, "Prefabs/Characters/Character_Goat_Hanami" },
            {PrefabID.Calligraphy_Club_Senpai, "Prefabs/Characters/Character_Calligraphy" },
            {PrefabID.Calligraphy_Club_Senpai_Uniform, "Prefabs/Characters/Character_Calligraphy_Uniform" },
            {PrefabID.Calligraphy_Club_Senpai_Casual1, "Prefabs/Characters/Character_Calligraphy_Casual" },
            {PrefabID.Butler_Senpai, "Prefabs/Characters/Character_Butler" },
            {PrefabID.Butler_Senpai_Uniform, "Prefabs/Characters/Character_Butler_Uniform" },
            {PrefabID.Butler_Senpai_Casual1, "Prefabs/Characters/Character_Butler_Casual" },
            {PrefabID.Student_Council_President_Senpai, "Prefabs/Characters/Character_Council" },
            {PrefabID.Student_Council_President_Senpai_Casual1, "Prefabs/Characters/Character_Council_Casual" },
            {PrefabID.Student_Council_President_Senpai_Fencing, "Prefabs/Characters/Character_Council_Fencing" },
            {PrefabID.Crammer_Senpai, "Prefabs/Characters/Character_Crammer" },
            {PrefabID.Crammer_Senpai_Suit, "Prefabs/Characters/Character_Crammer_Suit" },
            {PrefabID.Crammer_Senpai_Sweater, "Prefabs/Characters/Character_Crammer_Hanami" },
            {PrefabID.Idol_Senpai, "Prefabs/Characters/Character_Idol" },
            {PrefabID.Idol_Senpai_Uniform, "Prefabs/Characters/Character_Idol_Uniform" },
            {PrefabID.Idol_Senpai_Casual1, "Prefabs/Characters/Character_Idol_Hanami" },
            {PrefabID.Rocker_Senpai, "Prefabs/Characters/Character_Rocker" },
            {PrefabID.Rocker_Senpai_Casual1, "Prefabs/Characters/Character_Rocker_Casual" },
            {PrefabID.Rocker_Senpai_Uniform, "Prefabs/Characters/Character_Rocker_Uniform" },
            {PrefabID.Sensei_Senpai, "Prefabs/Characters/Character_Sensei" },
            {PrefabID.Sensei_Senpai_Barista, "Prefabs/Characters/Character_Sensei_Barista" },
            {PrefabID.Sensei_Senpai_Casual1, "Prefabs/Characters/Character_Sensei_Casual" },
            {PrefabID.Childhood_Friend_Senpai, "Prefabs/Characters/Character_Childhood" },
            {PrefabID.Childhood_Friend_Senpai_Casual1, "Prefabs/Characters/Character_Childhood_Casual" },
            {PrefabID.Childhood_Friend_Senpai_Hanami, "Prefabs/Characters/Character_Childhood_Hanami" },
            {PrefabID.Infirmary_Sensei, "Prefabs/Characters/Character_Infirmary" },
            {PrefabID.Infirmary_Sensei_Casual1, "Prefabs/Characters/Character_Infirmary_Casual" },
            {PrefabID.Infirmary_Sensei_Doctor, "Prefabs/Characters/Character_Infirmary_Doctor" },
            {PrefabID.Playboy_Senpai, "Prefabs/Characters/Character_Playboy" },
            {PrefabID.Playboy_Senpai_Casual1, "Prefabs/Characters/Character_Playboy_Casual" },
            {PrefabID.Playboy_Senpai_Suit, "Prefabs/Characters/Character_Playboy_Suit" },
            {PrefabID.Cupid_Senpai, "Prefabs/Characters/Character_Cupid" },
            {PrefabID.Cupid_Senpai_Casual1, "Prefabs/Characters/Character_Cupid_Casual" },
            {PrefabID.Cupid_Senpai_Suit, "Prefabs/Characters/Character_Cupid_Suit" },
            {PrefabID.Young_Senpai_Bunny, "Prefabs/Characters/Character_Young_Bunny" },
            {PrefabID.Delinquent_Senpai_Chick, "Prefabs/Characters/Character_Delinquent_Chx" },
            {PrefabID.Tea_Senpai, "Prefabs/Characters/Character_Tea" },
            {PrefabID.Archery_Senpai, "Prefabs/Characters/Character_Archery" },
            {PrefabID.Ninja_Senpai, "Prefabs/Characters/Character_Ninja" },
            {PrefabID.Tea_Senpai_Casual, "Prefabs/Characters/Character_Tea_Casual" },
            {PrefabID.Tea_Senpai_Uniform, "Prefabs/Characters/Character_Tea_Uniform" },
            {PrefabID.Archery_Senpai_Casual, "Prefabs/Characters/Character_Archery_Casual" },
            {PrefabID.Archery_Senpai_Uniform, "Prefabs/Characters/Character_Archery_Uniform" },
            {PrefabID.Ninja_Senpai_Casual, "Prefabs/Characters/Character_Ninja_Casual" },
            {PrefabID.Ninja_Senpai_Uniform, "Prefabs/Characters/Character_Ninja_Uniform" },
            {PrefabID.PieFaceAddOn, "Prefabs/Characters/piefaceaddon" },
        };

        /// <summary>
        /// Per-instance store of prefab GameObjects keyed by the same PrefabID values as the path
        /// table above. It is created in the constructor and set back to null by _Destroy.
        /// </summary>
        Dictionary<PrefabID, GameObject> m_prefabDictionary = null;

        /// <summary>
        /// CG sprite ID to path table. Some characters have a second entry with a CG2 ID, so one
        /// character can map to two separate images; for example SpriteID.Crammer_Senpai_CG gives
        /// "Source/CG Export/crammer_middlecg" and SpriteID.Crammer_Senpai_CG2 gives "Source/CG
        /// Export/crammer_endcg". As with the prefab table, a duplicate key fails static
        /// initialization.
        /// </summary>
        static readonly Dictionary<SpriteID, string> s_spritePathDictionary = new Dictionary<SpriteID, string>
        {
            {SpriteID.Nerd_Senpai_CG, "Source/CG Export/Nerd_cg" },
            {SpriteID.Young_Senpai_CG, "Source/CG Export/young_cg" },
            {SpriteID.Lazy_Senpai_CG, "Source/CG Export/Lazy_cg" },
            {SpriteID.Art_Club_Senpai_CG, "Source/CG Export/art_cg" },
            {SpriteID.Matsuri_Senpai_CG, "Source/CG Export/festival_cg" },
            {SpriteID.Science_Lab_Senpai_CG, "Source/CG Export/science_cg" },
            {SpriteID.Gamer_Senpai_CG, "Source/CG Export/gamer_endcg" },
            {SpriteID.Gourmet_Club_Senpai_CG, "Source/CG Export/gourmet_endcg" },
            {SpriteID.Delinquent_Senpai_CG, "Source/CG Export/delinquent_cg" },
            {SpriteID.Basketball_Captain_Senpai_CG, "Source/CG Export/Basketball_cg" },
            {SpriteID.Drama_Club_Senpai_CG, "Source/CG Export/drama_cg" },
            {SpriteID.Goat_Senpai_CG, "Source/CG Export/Goat_cg" },
            {SpriteID.Calligraphy_Club_Senpai_CG, "Source/CG Export/calligraphy_cg" },
            {SpriteID.Butler_Senpai_CG, "Source/CG Export/Butler_cg" },
            {SpriteID.Student_Council_President_Senpai_CG, "Source/CG Export/council_cg" },
            {SpriteID.Crammer_Senpai_CG, "Source/CG Export/crammer_middlecg" },
            {SpriteID.Idol_Senpai_CG, "Source/CG Export/idol_cg_mid" },
            {SpriteID.Rocker_Senpai_CG, "Source/CG Export/rocker_cg_mid" },
            {SpriteID.Sensei_Senpai_CG, "Source/CG Export/sensei_cg_mid" },
            {SpriteID.Childhood_Friend_Senpai_CG, "Source/CG Export/Childhood_cg_mid" },
            {SpriteID.Crammer_Senpai_CG2, "Source/CG Export/crammer_endcg" },
            {SpriteID.Idol_Senpai_CG2, "Source/CG Export/idol_cg_end" },
            {SpriteID.Rocker_Senpai_CG2, "Source/CG Export/rocker_cg_END" },
            {SpriteID.Sensei_Senpai_CG2, "Source/CG Export/sensei_cg_end" },
            {SpriteID.Childhood_Friend_Senpai_CG2, "Source/CG Export/Childhood_cg_end" },
            {SpriteID.Sensei_CG, "Source/CG Export/docsensei_cg_mid" },
            {SpriteID.Sensei_CG2, "Source/CG Export/docsensei_cg_end" },
            {SpriteID.Playboy_CG, "Source/CG Export/playboy_cg_mid" },
            {SpriteID.Playboy_CG2, "Source/CG Export/playboy_cg_end" },
            {SpriteID.Cupid_CG, "Source/CG Export/cupid_cg" },
            {SpriteID.TeaCeremony_CG, "Source/CG Export/Teacer_cg" },
            {SpriteID.Archery_CG, "Source/CG Export/archery_cg" },
            {SpriteID.Ninja_CG, "Source/CG Export/ninjacol1" },
            {SpriteID.TeaCeremony_CG2, "Source/CG Export/Teacer_cg_end" },
            {SpriteID.Archery_CG2, "Source/CG Export/archery_cg_end" },
            {SpriteID.Ninja_CG2, "Source/CG Export/ninja_cg_end" },
            {SpriteID.Sensei_Senpai_CG_Birthday, "Source/CG Export/sensei_cg_birthday" },
        };

        /// <summary>
        /// Per-instance Sprite store keyed by SpriteID, created in the constructor and cleared and
        /// nulled by _Destroy.
        /// </summary>
        Dictionary<SpriteID, Sprite> m_spriteDictionary = null;

        /// <summary>
        /// Declared but empty, so this pack supplies no spritesheet paths. The override below still
        /// returns it, so callers get an empty table rather than null.
        /// </summary>
        static readonly Dictionary<SpritesheetID, string> s_spritesheetPathDictionary = new Dictionary<SpritesheetID, string>
        {
        };

        /// <summary>
        /// Created in the constructor even though its path table is empty, so
        /// GetSpritesheetDictionary returns an empty dictionary until _Destroy runs.
        /// </summary>
        Dictionary<SpritesheetID, Sprite[]> m_spritesheetDictionary = null;

        /// <summary>
        /// Empty material path table; like the spritesheet table, it is returned as an empty
        /// dictionary, not null.
        /// </summary>
        static readonly Dictionary<MaterialID, string> s_materialPathDictionary = new Dictionary<MaterialID, string>
        {
        };

        /// <summary>
        /// No assignment to this field appears in the constructor, so it keeps its null initializer
        /// and GetMaterialDictionary returns null for the whole life of the instance.
        /// </summary>
        Dictionary<MaterialID, Material> m_materialDictionary = null;

        /// <summary>
        /// SVG asset ID to path table covering several kinds of asset: a base head per character,
        /// head-gear variants that share one folder per character, collection notes, SPECIALFACE
        /// alternates and BACK layers. For example SVGAssetID.Nerd_Senpai_FACE_BowlHat gives
        /// "Source/Head Gear/Nerd Senpai/head1". Variant paths are numbered by position within a
        /// character's folder, not by the gear's name, so matching a key to a file means reading
        /// the entry rather than inferring it. Some keys, such as Tea_Senpai_OniMask, leave out the
        /// FACE segment that other head-gear keys use.
        /// </summary>
        static readonly Dictionary<SVGAssetID, string> s_svgAssetPathDictionary = new Dictionary<SVGAssetID, string>
        {
            {SVGAssetID.Nerd_Senpai_FACE, "Source/Characters/uniform/nerd/nerd head" },
            {SVGAssetID.Nerd_Senpai_FACE_BowlHat, "Source/Head Gear/Nerd Senpai/head1" },
            {SVGAssetID.Nerd_Senpai_FACE_HairClip, "Source/Head Gear/Nerd Senpai/head2" },
            {SVGAssetID.Nerd_Senpai_FACE_BunnyEars, "Source/Head Gear/Nerd Senpai/head3" },
            {SVGAssetID.Young_Senpai_FACE, "Source/Characters/uniform/young/young head" },
            {SVGAssetID.Young_Senpai_FACE_PropellerHat, "Source/Head Gear/Young Senpai/head1" },
            {SVGAssetID.Young_Senpai_FACE_SidePony, "Source/Head Gear/Young Senpai/head2" },
            {SVGAssetID.Young_Senpai_FACE_BunnyEars, "Source/Head Gear/Young Senpai/head3" },
            {SVGAssetID.Lazy_Senpai_FACE, "Source/Characters/uniform/lazy/lazy head" },
            {SVGAssetID.Lazy_Senpai_FACE_CatEars, "Source/Head Gear/Lazy Senpai/head1" },
            {SVGAssetID.Lazy_Senpai_FACE_Beanie, "Source/Head Gear/Lazy Senpai/head2" },
            {SVGAssetID.Lazy_Senpai_FACE_BunnyEars, "Source/Head Gear/Lazy Senpai/head3" },
            {SVGAssetID.Art_Club_Senpai_FACE, "Source/Characters/uniform/art/art head" },
            {SVGAssetID.Art_Club_Senpai_FACE_NoBeret, "Source/Head Gear/Art Club Senpai/head1" },
            {SVGAssetID.Art_Club_Senpai_FACE_Beanie, "Source/Head Gear/Art Club Senpai/head2" },
            {SVGAssetID.Art_Club_Senpai_FACE_BunnyEars, "Source/Head Gear/Art Club Senpai/head3" },
            {SVGAssetID.Matsuri_Senpai_FACE, "Source/Characters/matsuri_senpai/matsuri head" },
            {SVGAssetID.Matsuri_Senpai_FACE_NoHeadBand, "Source/Head Gear/School Festival Senpai/head1" },
            {SVGAssetID.Matsuri_Senpai_FACE_HairClip, "Source/Head Gear/School Festival Senpai/head2" },
            {SVGAssetID.Matsuri_Senpai_FACE_BunnyEars, "Source/Head Gear/School Festival Senpai/head3" },
            {SVGAssetID.Science_Lab_Senpai_FACE, "Source/Characters/science_lab_senpai/sciencelab head" },
            {SVGAssetID.Science_Lab_Senpai_FACE_NoGoggles, "Source/Head Gear/Science Lab Senpai/head1" },
            {SVGAssetID.Science_Lab_Senpai_FACE_Glasses, "Source/Head Gear/Science Lab Senpai/head2" },
            {SVGAssetID.Science_Lab_Senpai_FACE_BunnyEars, "Source/Head Gear/Science Lab Senpai/head3" },
            {SVGAssetID.Gamer_Senpai_FACE, "Source/Characters/uniform/gamer/gamer head" },
            {SVGAssetID.Gamer_Senpai_FACE_NoHeadPhones, "Source/Head Gear/Gamer Senpai/head1" },
            {SVGAssetID.Gamer_Senpai_FACE_PonyTail, "Source/Head Gear/Gamer Senpai/head2" },
            {SVGAssetID.Gamer_Senpai_FACE_BunnyEars, "Source/Head Gear/Gamer Senpai/head3" },
            {SVGAssetID.Gourmet_Club_Senpai_FACE, "Source/Characters/uniform/gourmet/gourmet head" },
            {SVGAssetID.Gourmet_Club_Senpai_FACE_NoChefHat, "Source/Head Gear/Gourmet Club Senpai/head1" },
            {SVGAssetID.Gourmet_Club_Senpai_FACE_Beret, "Source/Head Gear/Gourmet Club Senpai/head2" },
            {SVGAssetID.Gourmet_Club_Senpai_FACE_BunnyEars, "Source/Head Gear/Gourmet Club Senpai/head3" },
            {SVGAssetID.Delinquent_Senpai_FACE, "Source/Characters/delinquent/delinquent head 2" },
            {SVGAssetID.Delinquent_Senpai_FACE_EarPierce, "Source/Head Gear/Delinquent Senpai/head1A" },
            {SVGAssetID.Delinquent_Senpai_FACE_BaseballCap, "Source/Head Gear/Delinquent Senpai/head2A" },
            {SVGAssetID.Delinquent_Senpai_FACE_BunnyEars, "Source/Head Gear/Delinquent Senpai/head3A" },
            {SVGAssetID.Basketball_Captain_Senpai_FACE, "Source/Characters/basketball/basketball head" },
            {SVGAssetID.Basketball_Captain_Senpai_FACE_BaseballCap, "Source/Head Gear/Basketball Senpai/head1" },
            {SVGAssetID.Basketball_Captain_Senpai_FACE_DogEars, "Source/Head Gear/Basketball Senpai/head2" },
            {SVGAssetID.Basketball_Captain_Senpai_FACE_BunnyEars, "Source/Head Gear/Basketball Senpai/head3" },
            {SVGAssetID.Drama_Club_Senpai_FACE, "Source/Characters/drama_club_senpai/drama head" },
            {SVGAssetID.Drama_Club_Senpai_FACE_NoCrown, "Source/Head Gear/Drama Club Senpai/head1" },
            {SVGAssetID.Drama_Club_Senpai_FACE_PaperBoyCap, "Source/Head Gear/Drama Club Senpai/head2" },
            {SVGAssetID.Drama_Club_Senpai_FACE_BunnyEars, "Source/Head Gear/Drama Club Senpai/head3" },
            {SVGAssetID.Goat_Senpai_FACE, "Source/Characters/uniform/goat/goat head" },
            {SVGAssetID.Goat_Senpai_FACE_FlowerClip, "Source/Head Gear/Goat Senpai/head1A" },
            {SVGAssetID.Goat_Senpai_FACE_SweatBand, "Source/Head Gear/Goat Senpai/head2A" },
            {SVGAssetID.Goat_Senpai_FACE_BunnyEars, "Source/Head Gear/Goat Senpai/head3A" },
            {SVGAssetID.Calligraphy_Club_Senpai_FACE, "Source/Characters/calligraphy_senpai/calligraphy head" },
            {SVGAssetID.Calligraphy_Club_Senpai_FACE_HairDown, "Source/Head Gear/Calligraphy Senpai/head1" },
            {SVGAssetID.Calligraphy_Club_Senpai_FACE_FlowerHair, "Source/Head Gear/Calligraphy Senpai/head2" },
            {SVGAssetID.Calligraphy_Club_Senpai_FACE_BunnyEars, "Source/Head Gear/Calligraphy Senpai/head3" },
            {SVGAssetID.Butler_Senpai_FACE, "Source/Characters/butler_senpai/butler head" },
            {SVGAssetID.Butler_Senpai_FACE_GoldMonocle, "Source/Head Gear/Butler Senpai/head1" },
            {SVGAssetID.Butler_Senpai_FACE_TopHat, "Source/Head Gear/Butler Senpai/head2" },
            {SVGAssetID.Butler_Senpai_FACE_BunnyEars, "Source/Head Gear/Butler Senpai/head3" },
            {SVGAssetID.Student_Council_President_Senpai_FACE, "Source/Characters/uniform/council/council head" },
            {SVGAssetID.Student_Council_President_Senpai_FACE_CatEars, "Source/Head Gear/Student Council Senpai/head1" },
            {SVGAssetID.Student_Council_President_Senpai_FACE_NoGlasses, "Source/Head Gear/Student Council Senpai/head2" },
            {SVGAssetID.Student_Council_President_Senpai_FACE_BunnyEars, "Source/Head Gear/Student Council Senpai/head3" },
            {SVGAssetID.Crammer_Senpai_FACE, "Source/Characters/crammer_senpai/crammer head" },
            {SVGAssetID.Crammer_Senpai_FACE_ExtraFocusMode, "Source/Head Gear/Crammer Senpai/head1" },
            {SVGAssetID.Crammer_Senpai_FACE_ThickRimmedGlasses, "Source/Head Gear/Crammer Senpai/head2" },
            {SVGAssetID.Crammer_Senpai_FACE_BunnyEars, "Source/Head Gear/Crammer Senpai/head3A" },
            {SVGAssetID.Idol_Senpai_FACE, "Source/Characters/idol/idol head" },
            {SVGAssetID.Idol_Senpai_FACE_DisguisedMode, "Source/Head Gear/Idol Senpai/head1" },
            {SVGAssetID.Idol_Senpai_FACE_Beanie, "Source/Head Gear/Idol Senpai/head2" },
            {SVGAssetID.Idol_Senpai_FACE_BunnyEars, "Source/Head Gear/Idol Senpai/head3" },
            {SVGAssetID.Rocker_Senpai_FACE, "Source/Characters/rocker_senpai/rocker head" },
            {SVGAssetID.Rocker_Senpai_FACE_Bonnet, "Source/Head Gear/Rocker Senpai/head1" },
            {SVGAssetID.Rocker_Senpai_FACE_HairDown, "Source/Head Gear/Rocker Senpai/head2" },
            {SVGAssetID.Rocker_Senpai_FACE_BunnyEars, "Source/Head Gear/Rocker Senpai/head3" },
            {SVGAssetID.Sensei_Senpai_FACE, "Source/Characters/sensei/sensei head" },
            {SVGAssetID.Sensei_Senpai_FACE_CatEars, "Source/Head Gear/Sensei Senpai/head1" },
            {SVGAssetID.Sensei_Senpai_FACE_Glasses, "Source/Head Gear/Sensei Senpai/head2" },
            {SVGAssetID.Sensei_Senpai_FACE_BunnyEars, "Source/Head Gear/Sensei Senpai/head3" },
            {SVGAssetID.Childhood_Friend_Senpai_FACE, "Source/Characters/uniform/childhood/childhood head" },
            {SVGAssetID.Childhood_Friend_Senpai_FACE_PaperBoyCap, "Source/Head Gear/Childhood Friend Senpai/head1" },
            {SVGAssetID.Childhood_Friend_Senpai_FACE_DogEars, "Source/Head Gear/Childhood Friend Senpai/head2" },
            {SVGAssetID.Childhood_Friend_Senpai_FACE_BunnyEars, "Source/Head Gear/Childhood Friend Senpai/head3" },
            {SVGAssetID.Infirmary_Sensei_FACE, "Source/Characters/school infirmary_sensei/schoolinfirmary head" },
            {SVGAssetID.Infirmary_Sensei_FACE_NurseCap, "Source/Head Gear/School Infirmary Senpai/head1" },
            {SVGAssetID.Infirmary_Sensei_FACE_SunHat, "Source/Head Gear/School Infirmary Senpai/head2" },
            {SVGAssetID.Infirmary_Sensei_FACE_BunnyEars, "Source/Head Gear/School Infirmary Senpai/head3" },
            {SVGAssetID.Playboy_Senpai_FACE, "Source/Characters/uniform/playboy/playboy head" },
            {SVGAssetID.Playboy_Senpai_FACE_PonyTail, "Source/Head Gear/Playboy Senpai/head1" },
            {SVGAssetID.Playboy_Senpai_FACE_FlowerBand, "Source/Head Gear/Playboy Senpai/head2" },
            {SVGAssetID.Playboy_Senpai_FACE_BunnyEars, "Source/Head Gear/Playboy Senpai/head3" },
            {SVGAssetID.Cupid_Senpai_FACE, "Source/Characters/uniform/cupid/cupid head" },
            {SVGAssetID.Cupid_Senpai_FACE_WingsHeadBand, "Source/Head Gear/Cupid Senpai/head1" },
            {SVGAssetID.Cupid_Senpai_FACE_FlowerCrown, "Source/Head Gear/Cupid Senpai/head2" },
            {SVGAssetID.Cupid_Senpai_FACE_BunnyEars, "Source/Head Gear/Cupid Senpai/head3" },
            {SVGAssetID.Nerd_Senpai_NOTE, "Source/UI/Collection/notes/Note_Nerd" },
            {SVGAssetID.Young_Senpai_NOTE, "Source/UI/Collection/notes/Note_Young" },
            {SVGAssetID.Lazy_Senpai_NOTE, "Source/UI/Collection/notes/Note_Lazy" },
            {SVGAssetID.Art_Club_Senpai_NOTE, "Source/UI/Collection/notes/Note_ArtClub" },
            {SVGAssetID.Matsuri_Senpai_NOTE, "Source/UI/Collection/notes/Note_Matsuri" },
            {SVGAssetID.Science_Lab_Senpai_NOTE, "Source/UI/Collection/notes/Note_ScienceLab" },
            {SVGAssetID.Gamer_Senpai_NOTE, "Source/UI/Collection/notes/Note_Gamer" },
            {SVGAssetID.Gourmet_Club_Senpai_NOTE, "Source/UI/Collection/notes/Note_GourmetClub" },
            {SVGAssetID.Delinquent_Senpai_NOTE, "Source/UI/Collection/notes/Note_Delinquent" },
            {SVGAssetID.Basketball_Captain_Senpai_NOTE, "Source/UI/Collection/notes/Note_Basketball" },
            {SVGAssetID.Drama_Club_Senpai_NOTE, "Source/UI/Collection/notes/Note_DramaClub" },
            {SVGAssetID.Goat_Senpai_NOTE, "Source/UI/Collection/notes/Note_Goat" },
            {SVGAssetID.Calligraphy_Club_Senpai_NOTE, "Source/UI/Collection/notes/Note_Calligraphy" },
            {SVGAssetID.Butler_Senpai_NOTE, "Source/UI/Collection/notes/Note_Butler" },
            {SVGAssetID.Student_Council_President_Senpai_NOTE, "Source/UI/Collection/notes/Note_StudentCouncilPresident" },
            {SVGAssetID.Crammer_Senpai_NOTE, "Source/UI/Collection/notes/Note_Crammer" },
            {SVGAssetID.Idol_Senpai_NOTE, "Source/UI/Collection/notes/Note_Idol" },
            {SVGAssetID.Rocker_Senpai_NOTE, "Source/UI/Collection/notes/Note_Rocker" },
            {SVGAssetID.Sensei_Senpai_NOTE, "Source/UI/Collection/notes/Note_Sensei" },
            {SVGAssetID.Childhood_Friend_Senpai_NOTE, "Source/UI/Collection/notes/Note_ChildhoodFriend" },
            {SVGAssetID.Infirmary_Sensei_NOTE, "Source/UI/Collection/notes/Note_SchoolInfirmary" },
            {SVGAssetID.Playboy_NOTE, "Source/UI/Collection/notes/Note_playboy" },
            {SVGAssetID.Cupid_NOTE, "Source/UI/Collection/notes/Note_Cupid" },
            {SVGAssetID.Tea_Ceremony_NOTE, "Source/UI/Collection/notes/Note_TeaCeremony" },
            {SVGAssetID.Archery_Club_NOTE, "Source/UI/Collection/notes/Note_Archery" },
            {SVGAssetID.Ninja_NOTE, "Source/UI/Collection/notes/Note_ninja" },
            {SVGAssetID.Goat_Senpai_SPECIALFACE, "Source/Characters/uniform/goat/goat head 2" },
            {SVGAssetID.Goat_Senpai_SPECIALFACE_FlowerClip, "Source/Head Gear/Goat Senpai/head1B" },
            {SVGAssetID.Goat_Senpai_SPECIALFACE_SweatBand, "Source/Head Gear/Goat Senpai/head2B" },
            {SVGAssetID.Goat_Senpai_SPECIALFACE_BunnyEars, "Source/Head Gear/Goat Senpai/head3B" },
            {SVGAssetID.Delinquent_Senpai_SPECIALFACE, "Source/Characters/delinquent/delinquent head" },
            {SVGAssetID.Delinquent_Senpai_SPECIALFACE_EarPierce, "Source/Head Gear/Delinquent Senpai/head1B" },
            {SVGAssetID.Delinquent_Senpai_SPECIALFACE_BaseballCap, "Source/Head Gear/Delinquent Senpai/head2B" },
            {SVGAssetID.Delinquent_Senpai_SPECIALFACE_BunnyEars, "Source/Head Gear/Delinquent Senpai/head3B" },
            {SVGAssetID.Crammer_Senpai_SPECIALFACE, "Source/Characters/crammer_senpai/crammer head 2" },
            {SVGAssetID.Crammer_Senpai_SPECIALFACE_ExtraFocusMode, "Source/Head Gear/Crammer Senpai/head1special" },
            {SVGAssetID.Crammer_Senpai_SPECIALFACE_ThickRimmedGlasses, "Source/Head Gear/Crammer Senpai/head2special" },
            {SVGAssetID.Crammer_Senpai_SPECIALFACE_BunnyEars, "Source/Head Gear/Crammer Senpai/head3special" },
            {SVGAssetID.Crammer_Senpai_FACE_BACK_ExtraFocusMode, "Source/Head Gear/Crammer Senpai/head1back" },
            {SVGAssetID.Crammer_Senpai_FACE_BACK_BunnyEars, "Source/Head Gear/Crammer Senpai/head3B" },
            {SVGAssetID.Crammer_Senpai_SPECIALFACE_BACK_BunnyEars, "Source/Head Gear/Crammer Senpai/head3special_back" },
            {SVGAssetID.Delinquent_Senpai_FACE_Chick, "Source/Characters/chx_delinquent/chx delinquent head" },
            {SVGAssetID.Young_Senpai_FACE_Bunny, "Source/Characters/bunny_young/young_head" },
            {SVGAssetID.Tea_Senpai_FACE, "Source/Characters/_Hanami Update/Tea Ceremony Senpai/tea_head" },
            {SVGAssetID.Archery_Senpai_FACE, "Source/Characters/_Hanami Update/Archery Senpai/archery_head" },
            {SVGAssetID.Ninja_Senpai_FACE, "Source/Characters/_Hanami Update/Ninja Senpai/ninja_head" },
            {SVGAssetID.Tea_Senpai_OniMask, "Source/Head Gear/Tea Ceremony Senpai/head1" },
            {SVGAssetID.Tea_Senpai_Ornament, "Source/Head Gear/Tea Ceremony Senpai/head2" },
            {SVGAssetID.Tea_Senpai_BunnyEars, "Source/Head Gear/Tea Ceremony Senpai/head3" },
            {SVGAssetID.Archery_Senpai_Circlet, "Source/Head Gear/Archery Club Senpai/head1" },
            {SVGAssetID.Archery_Senpai_Glasses, "Source/Head Gear/Archery Club Senpai/head2" },
            {SVGAssetID.Archery_Senpai_BunnyEars, "Source/Head Gear/Archery Club Senpai/head3" },
            {SVGAssetID.Ninja_Senpai_NoMask, "Source/Head Gear/Ninja Senpai/head1" },
            {SVGAssetID.Ninja_Senpai_KitsuneMask, "Source/Head Gear/Ninja Senpai/head2" },
            {SVGAssetID.Ninja_Senpai_BunnyEars, "Source/Head Gear/Ninja Senpai/head3" },
        };


        /// <summary>
        /// Per-instance store of SVGImporter.SVGAsset objects keyed by SVGAssetID, created in the
        /// constructor.
        /// </summary>
        Dictionary<SVGAssetID, SVGImporter.SVGAsset> m_svgAssetDictionary = null;

        /// <summary>
        /// Sets up an instance; construction alone does no loading.
        /// </summary>
        public CharacterResourceManager()
        {
            // The start and end fields are inherited. Setting them to the CHAR_START and CHAR_END
            // markers gives the base class the part of PrefabID that belongs to this pack.
            m_startPrefabID = PrefabID.CHAR_START;
            m_endPrefabID = PrefabID.CHAR_END;

            // Same sub-range marking for SpriteID; the CG keys in the sprite table are expected to
            // fall between these markers.
            m_startSpriteID = SpriteID.CHAR_START;
            m_endSpriteID = SpriteID.CHAR_END;

            // Same for SVGAssetID. Only the prefab, sprite and SVG ranges are set here, so the
            // range fields for spritesheets and materials, if the base class has any, are left as
            // it leaves them.
            m_startSVGAssetID = SVGAssetID.CHAR_START;
            m_endSVGAssetID = SVGAssetID.CHAR_END;

            // The object dictionaries start empty. Each getter returns the same instance on every
            // call, so entries persist between calls until _Destroy.
            m_prefabDictionary = new Dictionary<PrefabID, GameObject>();
            m_spriteDictionary = new Dictionary<SpriteID, Sprite>();
            // The spritesheet dictionary is created although no spritesheet paths exist, and the
            // material dictionary has no counterpart line here.
            m_spritesheetDictionary = new Dictionary<SpritesheetID, Sprite[]>();
            m_svgAssetDictionary = new Dictionary<SVGAssetID, SVGImporter.SVGAsset>();
        }

        /// <summary>
        /// Identifies this manager as the Character pack, which the base class or its callers can
        /// use to pick one manager among several.
        /// </summary>
        public override ResourcePack GetResourcePack()
        {
            return ResourcePack.Character;
        }

        /// <summary>
        /// Returns the shared static table itself, not a copy, so a change made through this
        /// reference reaches every instance.
        /// </summary>
        protected override Dictionary<PrefabID, string> GetPrefabPathDictionary()
        {
            return s_prefabPathDictionary;
        }

        /// <summary>
        /// Returns the live per-instance dictionary, or null once _Destroy has run.
        /// </summary>
        protected override Dictionary<PrefabID, GameObject> GetPrefabDictionary()
        {
            return m_prefabDictionary;
        }

        /// <summary>
        /// Returns the shared static sprite path table by reference.
        /// </summary>
        protected override Dictionary<SpriteID, string> GetSpritePathDictionary()
        {
            return s_spritePathDictionary;
        }

        /// <summary>
        /// Returns the live Sprite dictionary, or null after _Destroy.
        /// </summary>
        protected override Dictionary<SpriteID, Sprite> GetSpriteDictionary()
        {
            return m_spriteDictionary;
        }

        /// <summary>
        /// Returns the empty static spritesheet path table.
        /// </summary>
        protected override Dictionary<SpritesheetID, string> GetSpritesheetPathDictionary()
        {
            return s_spritesheetPathDictionary;
        }

        /// <summary>
        /// Returns the live spritesheet dictionary, which holds no entries unless something adds
        /// them through this reference; null after _Destroy.
        /// </summary>
        protected override Dictionary<SpritesheetID, Sprite[]> GetSpritesheetDictionary()
        {
            return m_spritesheetDictionary;
        }

        /// <summary>
        /// Returns the empty static material path table.
        /// </summary>
        protected override Dictionary<MaterialID, string> GetMaterialPathDictionary()
        {
            return s_materialPathDictionary;
        }

        /// <summary>
        /// Returns the material field, which is null here because the constructor never assigns it.
        /// </summary>
        protected override Dictionary<MaterialID, Material> GetMaterialDictionary()
        {
            return m_materialDictionary;
        }

        /// <summary>
        /// Returns the shared static SVG path table by reference.
        /// </summary>
        protected override Dictionary<SVGAssetID, string> GetSVGAssetPathDictionary()
        {
            return s_svgAssetPathDictionary;
        }

        /// <summary>
        /// Returns the live SVG asset dictionary. _Destroy does not touch this field, so it still
        /// returns the same instance afterwards.
        /// </summary>
        protected override Dictionary<SVGAssetID, SVGImporter.SVGAsset> GetSVGAssetDictionary()
        {
            return m_svgAssetDictionary;
        }

        /// <summary>
        /// Releases this instance's references to the prefab, sprite and spritesheet dictionaries.
        /// Clear removes the entries, so any other holder of the same dictionary instance also sees
        /// it empty; setting the field to null then makes the matching getter return null. Because
        /// each block checks for null first, a second call does nothing to these fields.
        /// </summary>
        protected override void _Destroy()
        {
            // The null check covers a repeated _Destroy call, since the field is nulled at the end
            // of this block.
            if (m_prefabDictionary != null)
            {
                // Clearing before dropping the field empties the dictionary for any caller that
                // kept a reference to it from GetPrefabDictionary.
                m_prefabDictionary.Clear();
                m_prefabDictionary = null;
            }
            // Same clear-then-null sequence for sprites; after this, GetSpriteDictionary returns
            // null.
            if (m_spriteDictionary != null)
            {
                m_spriteDictionary.Clear();
                m_spriteDictionary = null;
            }
            // Same sequence for spritesheets; after this, GetSpritesheetDictionary returns null.
            if (m_spritesheetDictionary != null)
            {
                m_spritesheetDictionary.Clear();
                m_spritesheetDictionary = null;
            }
        }
    }
}
