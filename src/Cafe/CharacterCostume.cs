/*
 * Pairs an outfit prefab with its position in a senpai's outfit list, and sorts the outfit into a
 * cut through a static table. GetOutfitType looks up the stored prefab and falls back to Normal
 * for any prefab the table leaves out, so a new apron, cape or short-torso outfit only needs a
 * table entry.
 */
using System.Collections.Generic;

/// <summary>
/// An outfit that a senpai wears: its prefab, its cut (for the sitting and kneeling animations) and its
/// index in the senpai's outfit list.
/// </summary>
public class CharacterCostume
{
    public enum OutfitType
    {
        Normal,
        Apron,
        Cape,
        ShortTorso
    }

    /// <summary>
    /// Each key may appear once, because the collection initializer adds entries one by one and a
    /// repeated prefab would throw while the class's statics are set up. All four Young_Senpai
    /// outfits are short-torso, so every outfit of that senpai uses the same cut.
    /// </summary>
    private static readonly Dictionary<PrefabID, OutfitType> s_outfitTypes = new Dictionary<PrefabID, OutfitType>
    {
        { PrefabID.Gourmet_Club_Senpai, OutfitType.Apron },
        { PrefabID.Gourmet_Club_Senpai_Apron2, OutfitType.Apron },
        { PrefabID.Sensei_Senpai_Barista, OutfitType.Apron },
        { PrefabID.Drama_Club_Senpai, OutfitType.Cape },
        { PrefabID.Lazy_Senpai_LongCoat, OutfitType.Cape },
        { PrefabID.Infirmary_Sensei_Doctor, OutfitType.Cape },
        { PrefabID.Young_Senpai, OutfitType.ShortTorso },
        { PrefabID.Young_Senpai_Casual1, OutfitType.ShortTorso },
        { PrefabID.Young_Senpai_Hanami, OutfitType.ShortTorso },
        { PrefabID.Young_Senpai_Bunny, OutfitType.ShortTorso },
    };

    private PrefabID m_prefabID;
    private int m_costumeCharacterIndex;

    public CharacterCostume(PrefabID prefabID, int costumeCharacterIndex)
    {
        m_prefabID = prefabID;
        m_costumeCharacterIndex = costumeCharacterIndex;
    }

    public int CostumeCharacterIndex
    {
        get { return m_costumeCharacterIndex; }
    }

    public OutfitType GetOutfitType
    {
        get
        {
            OutfitType type;
            // Unlisted prefabs, such as Gourmet_Club_Senpai_Chef, fall through to Normal instead
            // of throwing.
            return s_outfitTypes.TryGetValue(m_prefabID, out type) ? type : OutfitType.Normal;
        }
    }
}
