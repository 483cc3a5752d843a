/*
 * Models a senpai: the constructor takes his fixed traits and reads his saved visits, state,
 * interval, costume indices and CG progress from DataManager, so DataManager.Instance must exist
 * first. Interest level comes from the visit count through a threshold table. First CGs unlock by
 * interest level, and a second CG unlocks from saved heart segments. The "new" flags compare
 * unlocked CGs with a shown count stored as the autoplay state minus one. The note flag lives in
 * PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A senpai: his fixed traits (CharacterManager's table), his saved state (DataManager) and what the
/// café and the screens read of him.
/// </summary>
public class Character
{
    #region Enums & Constant Values
    /// <summary>
    /// Stored as an int and cast back in the constructor.
    /// </summary>
    public enum State
    {
        ToVisit,
        Inside,
        Left
    }

    public enum Rarity
    {
        Common,
        Uncommon,
        Rare
    }

    // one heart per level
    public enum InterestLevels
    {
        STRANGER,
        QUESTIONS,
        FRIENDLY,
        ATTACHED,
        IN_LOVE
    }

    /// <summary>
    /// The character index is appended, so index 3 uses "hasSeenNote3".
    /// </summary>
    private const string NOTE_SEEN_KEY = "hasSeenNote";

    // visits needed for each interest level
    private static readonly int[] s_interestVisits = { 0, 3, 8, 15, 25 };

    // Kyouya-sensei's birthday event (GameParam): May 30
    private static readonly Dictionary<int, DateTime> s_birthdays = new Dictionary<int, DateTime>
    {
        { 18, new DateTime(2000, 5, 30) },
    };
    #endregion

    #region Class Members & Accessors
    private int m_characterIndex;
    private string m_characterName;
    private Rarity m_rarity;
    private int m_powerLevel;
    private int m_favoriteItemIndex;
    private int m_coffeePreference;
    private PrefabID[] m_outfits;
    private SVGAssetID[][] m_headGear;
    private List<Item> m_itemPreferences;

    private State m_currentState;
    /// <summary>
    /// Loaded from DataManager's character interval.
    /// </summary>
    private int m_timeFramesElapsed;
    private int m_areaIndex = -1;
    private int m_visitCount;
    private int m_currentCostume;
    /// <summary>
    /// Row into m_headGear; m_currentSpecial picks the column.
    /// </summary>
    private int m_currentHead;
    private int m_currentSpecial;
    /// <summary>
    /// CG events already shown; persisted as this plus one in the autoplay state.
    /// </summary>
    private int m_cgShownCount;
    private bool m_isPied;

    public int CharacterIndex
    {
        get { return m_characterIndex; }
    }

    public string CharacterName
    {
        get { return m_characterName; }
    }

    public Rarity RarityIndex
    {
        get { return m_rarity; }
    }

    public int PowerLevel
    {
        get { return m_powerLevel; }
    }

    public int FavoriteItemIndex
    {
        get { return m_favoriteItemIndex; }
    }

    public int CoffeePreference
    {
        get { return m_coffeePreference; }
    }

    public List<Item> ItemPreferences
    {
        get { return m_itemPreferences; }
        set { m_itemPreferences = value; }
    }

    public State CurrentState
    {
        get { return m_currentState; }
        set { m_currentState = value; }
    }

    public int TimeFramesElapsed
    {
        get { return m_timeFramesElapsed; }
        set { m_timeFramesElapsed = value; }
    }

    public int AreaIndex
    {
        get { return m_areaIndex; }
        set { m_areaIndex = value; }
    }

    public int VisitCount
    {
        get { return m_visitCount; }
    }

    /// <summary>
    /// Counts thresholds reached in s_interestVisits. With 10 visits it passes 3 and 8 and stops at
    /// 15, giving 2 (FRIENDLY); 25 or more gives 4 (IN_LOVE), since the loop stops at the table's
    /// end.
    /// </summary>
    public int InterestLevel
    {
        get
        {
            int level = 0;
            while (level + 1 < s_interestVisits.Length && m_visitCount >= s_interestVisits[level + 1])
            {
                ++level;
            }
            return level;
        }
    }

    public PrefabID[] CharacterOutfitList
    {
        get { return m_outfits; }
    }

    // [base face, head gear 1, head gear 2, bunny ears][face, special face]
    public SVGAssetID[][] CharacterHeadGearList
    {
        get { return m_headGear; }
    }

    public int CurrentCostume
    {
        get { return m_currentCostume; }
    }

    public int CurrentSpecial
    {
        get { return m_currentSpecial; }
    }

    public CharacterCostume CurrentBody
    {
        // Builds a new CharacterCostume on each read.
        get { return new CharacterCostume(m_outfits[m_currentCostume], m_currentCostume); }
    }

    public bool IsPied
    {
        get { return m_isPied; }
        set { m_isPied = value; }
    }

    /// <summary>
    /// Gives -1 for a senpai with no birthday, and compares month and day only. The day itself
    /// gives 0, two days before gives 2, and a day after counts to next year's.
    /// </summary>
    public int DaysBeforeBday
    {
        get
        {
            DateTime birthday;
            if (!s_birthdays.TryGetValue(m_characterIndex, out birthday)) return -1;
            DateTime today = DateTime.Today;
            DateTime next = new DateTime(today.Year, birthday.Month, birthday.Day);
            if (next < today) next = next.AddYears(1);
            return (next - today).Days;
        }
    }

    // the senpai from Crammer to Playboy have a middle and an end date
    public int CGNum
    {
        // Indices 15 through 21 inclusive, seven senpai, give 2; all others give 1.
        get { return m_characterIndex >= 15 && m_characterIndex <= 21 ? 2 : 1; }
    }

    public bool IsCGNew
    {
        // The setter only acts on false, raising the shown count to the unlocked count and never
        // lowering it; true does nothing.
        get { return _UnlockedCGCount() > m_cgShownCount; }
        set { if (!value) _SaveCGShownCount(Math.Max(m_cgShownCount, _UnlockedCGCount())); }
    }

    public bool IsCGNew2
    {
        // True only when the shown count equals CGNum exactly. Clearing it stores CGNum+1: with
        // CGNum 1, shown goes from 1 to 2 and the autoplay state becomes 3. That also keeps
        // IsCGNew false.
        get { return IsSecondCGUnlocked(0) && m_cgShownCount == CGNum; }
        set { if (!value) _SaveCGShownCount(CGNum + 1); }
    }

    public bool IsNoteNew
    {
        // New from FRIENDLY upward while the flag is 0, which PlayerPrefs also returns for a
        // missing key. The setter writes 0 for true and 1 for false.
        get { return InterestLevel > (int)InterestLevels.QUESTIONS && PlayerPrefs.GetInt(NOTE_SEEN_KEY + m_characterIndex) == 0; }
        set
        {
            PlayerPrefs.SetInt(NOTE_SEEN_KEY + m_characterIndex, value ? 0 : 1);
        }
    }
    #endregion

    #region Class Methods
    public Character(int index, string name, Rarity rarity, int powerLevel, int favoriteItemIndex, int coffeePreference,
        PrefabID[] outfits, SVGAssetID[][] headGear)
    {
        m_characterIndex = index;
        m_characterName = name;
        m_rarity = rarity;
        m_powerLevel = powerLevel;
        m_favoriteItemIndex = favoriteItemIndex;
        m_coffeePreference = coffeePreference;
        m_outfits = outfits;
        m_headGear = headGear;

        m_visitCount = DataManager.Instance.GetVisitCount(index);
        m_currentState = (State)DataManager.Instance.GetCharacterState(index);
        m_timeFramesElapsed = DataManager.Instance.GetCharacterInterval(index);

        // -1 (the columns' default): never changed, the first one
        m_currentCostume = Math.Max(0, DataManager.Instance.GetCostumeBodyIndex(index));
        // Math.Max turns the saved -1 default into index 0.
        m_currentHead = Math.Max(0, DataManager.Instance.GetCostumeHeadIndex(index));
        m_currentSpecial = Math.Max(0, DataManager.Instance.GetCostumeSpecialIndex(index));

        // autoPlayState (default 1) is one more than the CG events already shown
        m_cgShownCount = DataManager.Instance.GetAutoPlayState(index) - 1;
    }

    /// <summary>
    /// Changes the count in memory only; it is not saved here, and it may raise InterestLevel.
    /// </summary>
    public void VisitedCafe()
    {
        ++m_visitCount;
    }

    public PrefabID GetCharacterPrefabID()
    {
        return m_outfits[m_currentCostume];
    }

    public SVGImporter.SVGAsset GetCharacterFaceSVG()
    {
        // Head row by m_currentHead, face column by m_currentSpecial.
        return ResourceLoader.GetResource(m_headGear[m_currentHead][m_currentSpecial]);
    }

    // one date at five hearts; with two dates, the first at three hearts
    public bool IsCGUnlocked(int cgIndex)
    {
        // With CGNum 2, index 0 needs FRIENDLY (8 visits) and index 1 needs IN_LOVE (25). With
        // CGNum 1, index 0 needs IN_LOVE.
        return InterestLevel >= (cgIndex + 1 < CGNum ? (int)InterestLevels.FRIENDLY : (int)InterestLevels.IN_LOVE);
    }

    // the senpai after Haze have a second date once the interactions filled his hearts
    public bool IsSecondCGUnlocked(int cgIndex)
    {
        // cgIndex is not read. It needs an index above S_HAZE and more than 20 saved heart
        // segments.
        return m_characterIndex > (int)CharacterManager.SenpaiID.S_HAZE && DataManager.Instance.GetSenpaiHeartSegments(m_characterIndex) > 20;
    }

    private int _UnlockedCGCount()
    {
        int count = 0;
        for (int i = 0; i < CGNum; ++i)
        {
            if (IsCGUnlocked(i)) ++count;
        }
        return count;
    }

    /// <summary>
    /// Writes count+1, the offset the constructor subtracts when reading.
    /// </summary>
    private void _SaveCGShownCount(int count)
    {
        m_cgShownCount = count;
        DataManager.Instance.SetAutoPlayState(m_characterIndex, count + 1);
    }
    #endregion
}
