/*
 * Models the player's cafe as two coffee slots, fourteen areas that each hold an item and a seated
 * character, and a list of pending coin and gem drops. Initialize loads coffee, item and
 * preference rows from the game database and rebuilds the areas from saved data. It then replays
 * the time since the recorded timestamp in five-minute passes that move characters between
 * waiting, inside and left, seat newcomers by preferred item and record a drop for each departure.
 * Side A uses coffee slot 0 and areas 0–4 and 10; side B runs only once the cafe is expanded and
 * uses slot 1 and areas 5–9 and 11. CollectSales pays the recorded drops, and the placement
 * methods keep each table, its mirrored slot and the shelves it covers consistent before saving
 * through DataManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Represents the user's cafe populated by objects and characters.
/// </summary>
public class Cafe
{

    #region Constant Values
    public const int AREA_OBJECT_COUNT = 12; // 8 shelves + 2 tables + 2 small shelves
    public const int AREA_DATA_COUNT = 14; // Area is 14, but the 2 small shelves are redundant (they're in the same areas as the tables) 
	/// <summary>
	/// Each simulated pass in _ProcessCharacterChance stands for this many minutes away, so 37
	/// minutes of absence gives 7 passes.
	/// </summary>
	private const float MINUTES_PER_LOOP = 5;
	#endregion
	
    #region Class Members & Accessors

	// member variables

	private string m_cafeName = "Cafe Ikemen";

    // model members
    private Coffee[] m_coffeeSet;
    /// <summary>
    /// Fourteen areas indexed 0 to 13. SetItemInArea mirrors the items of tables 10 and 11 into 12
    /// and 13. Each area stores an item and the CharacterIndex seated there, or -1 when the seat is
    /// free.
    /// </summary>
    private Area[] m_areaArray;
    /// <summary>
    /// Pending drops, one Area record per departing character carrying coins or gems. The
    /// simulation and RemoveItemInArea fill it, it is saved as the area log, and CollectSales
    /// empties it.
    /// </summary>
    private List<Area> m_salesList = new List<Area>();

    /// <summary>
    /// Every coffee from the database in row order, with the row position passed to the Coffee
    /// constructor as its index.
    /// </summary>
    private List<Coffee> m_coffeeList;
    /// <summary>
    /// Every item in row order. Saved areas and preference columns both look items up by position
    /// here, so one Item instance is shared by every area and preference list that refers to that
    /// item.
    /// </summary>
    private List<Item> m_itemList;
    /// <summary>
    /// Items currently placed in any area; the placement methods rebuild it from the areas.
    /// </summary>
    private List<Item> m_itemsInCafe;
    /// <summary>
    /// Side A and side B items, filled by _ProcessItemComparison and read by the favorite-item test
    /// in _CalculateChanceToChange. They hold a null for each empty area.
    /// </summary>
    private List<Item> m_itemsInA = new List<Item>();
    private List<Item> m_itemsInB = new List<Item>();

	/// <summary>
	/// Held in memory only; nothing in this class saves it.
	/// </summary>
	private int m_cafeTheme;
	

    // initialization members
    private GameDatabase m_database;
    	
	// accessors
    public string CafeName
    {
        get { return m_cafeName; }
    }
    
    /// <summary>
    /// Slot 0 serves side A and slot 1 side B, and each slot's volume is read and written with its
    /// own slot number as the argument.
    /// </summary>
    public Coffee[] CoffeeSet
    {
        get { return m_coffeeSet; }
    }
	
    public Area[] CurrentAreaArray
    {
        get { return m_areaArray; }
    }

    /// <summary>
    /// Returns the live list, but CollectSales and the tutorial path replace the field with a new
    /// list, so a reference taken earlier no longer tracks it.
    /// </summary>
    public List<Area> SalesListArea
    {
        get { return m_salesList; }
    }

    public List<Coffee> CoffeeList
    {
        get { return m_coffeeList; }
    }

    public List<Item> ItemList
    {
        get { return m_itemList; }
    }

    public List<Item> ItemsInCafe
    {
        get { return m_itemsInCafe; }
    }

	public int CafeTheme
	{
		get { return m_cafeTheme; }
		set { m_cafeTheme = value; }
	}

    public bool IsCafeExpanded
	{
		// Reports false when no DataManager exists, and the setter then saves nothing. The
		// simulation reads the same saved flag directly to decide whether side B runs.
		get { return DataManager.Instance != null ? (bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe) : false; }
		set { if (DataManager.Instance != null) DataManager.Instance.Save(DataManager.DataID.HasUpgradedCafe, value); }
	}

	#endregion

    #region Class Methods

    // methods

    #region Cafe Initialization

    /// <summary>
    /// Initializes the cafe.
    /// </summary>
    public void Initialize()
    {
        this._InitializeCafe();
    }

    /// <summary>
    /// Initializes all cafe elements.
    /// </summary>
    private void _InitializeCafe()
    {

        // Slot 0 feeds side A and slot 1 side B.
        m_coffeeSet = new Coffee[2];
        // Coffee and items must load before preferences and areas, because both resolve item
        // positions against m_itemList.
        this._LoadCoffeeFromDB();
        this._LoadItemsFromDB();
        this._LoadItemPreferenceFromDB();
        if (m_itemsInCafe == null)
        {
            m_itemsInCafe = new List<Item>();
        }

        // The equipped coffees come from saved data, and slot 1 may come back null.
        m_coffeeSet[0] = DataManager.Instance.GetEquippedCoffeeIndex()[0];
        m_coffeeSet[1] = DataManager.Instance.GetEquippedCoffeeIndex()[1];
		
		
		// Each coffee in the coffee list of the GameManager's cafe loads its count before any
		// volume is read.
		foreach (Coffee c in GameManager.Instance.GetCafe.CoffeeList)
		{
			c.LoadCount();	
		}
		
		
        // With no saved second coffee, slot 1 falls back to the first coffee in the list with
        // slot-1 volume 0. Side B entry needs that volume above 0, so side B admits nobody until
        // SetCoffee fills the slot.
        if (m_coffeeSet[1] == null)
        {
            m_coffeeSet[1] = m_coffeeList[0];
            m_coffeeSet[1].SetVolume(1, 0);
        }
		
		// Needs m_itemsInCafe created above and CharacterManager's list already populated, since
		// saved seats index into it.
		this._LoadAreaComponents();

        // Restores drops saved by an earlier run so uncollected coins and gems carry over; drops
        // from the simulation are appended after them.
        if (m_salesList != null)
        {
            foreach (Area area in DataManager.Instance.LoadAreaLog())
            {
                m_salesList.Add(area);
            }
        }

        // Saves made from here until ExecuteBatchCommands at the end are issued with IsBatchCommit
        // set.
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.IsBatchCommit = true;
        }

        // Order matters. The short lists start with every character, are pruned by preferred items
        // on each side, and then drive the offline simulation. Heart segments are adjusted last.
        this._SetUpCharactershortLists();
        this._ProcessItemComparison();
        this._ProcessCharacterChance();
        _CheckInteractionConsecutivePerCharacter();

        // Character data and the device save are written only after the simulation has changed
        // states and seats.
        if (DataManager.Instance != null)
        {
            DataManager.Instance.SaveCharacterData();
            DataManager.Instance.SaveToDevice();
        }

        if (DatabaseManager.Instance != null)
        {
            // The time stamp is set and the batched commands run last, after every save above.
            DataManager.Instance.SetTimeStamp();
            DatabaseManager.Instance.ExecuteBatchCommands();
        }
    }

    /// <summary>
    /// Builds all fourteen areas fresh and copies from the saved array only the seated character
    /// and the item index. The item is bound to the shared instance in m_itemList. A saved array
    /// shorter than fourteen leaves the remaining areas empty.
    /// </summary>
    private void _LoadAreaComponents()
    {
        m_areaArray = new Area[AREA_DATA_COUNT];
        Area[] savedAreaData = DataManager.Instance.GetArea();
        for (int i = 0; i < m_areaArray.Length; ++i)
        {
            m_areaArray[i] = new Area(i, GameDatabase.GetAreaName(i), null);
            int itemIndex = -1;
            // Areas past the saved data stay empty, and continue also skips the item step for
            // them.
            if (i >= savedAreaData.Length) continue;

                // A saved character is restored only together with a saved item.
                if (savedAreaData[i].ItemInArea != null)
                {
                    m_areaArray[i].CharacterIndexInArea = savedAreaData[i].CharacterIndexInArea;

                    // A seated character is kept only if it is still Inside, and its AreaIndex is
                    // pointed back at this area; otherwise the seat is freed. CharacterList is
                    // indexed here by CharacterIndex, so list position must equal CharacterIndex.
                    if (m_areaArray[i].CharacterIndexInArea > -1)
                    {
                        if (CharacterManager.Instance.CharacterList[m_areaArray[i].CharacterIndexInArea].CurrentState == Character.State.Inside)
                        {
                            CharacterManager.Instance.CharacterList[m_areaArray[i].CharacterIndexInArea].AreaIndex = i;
                        }
                        else
                        {
                            m_areaArray[i].CharacterIndexInArea = -1;
                        }
                    }
                    itemIndex = savedAreaData[i].ItemInArea.ItemIndex;
                }
            if (itemIndex >= 0)
            {
                // The saved item index must be a valid position in m_itemList.
                m_areaArray[i].ItemInArea = m_itemList[itemIndex];
            }
            if (m_areaArray[i].ItemInArea != null)
            {
                // m_itemsInCafe is appended to here rather than rebuilt, so a table item mirrored
                // into area 12 or 13 is listed twice.
                m_itemsInCafe.Add(m_areaArray[i].ItemInArea);
            }
        }
    }

    /// <summary>
    /// Puts every character on both short lists; _ProcessItemComparison then removes each character
    /// with no preferred item on that side.
    /// </summary>
    private void _SetUpCharactershortLists()
    {
        foreach (Character c in CharacterManager.Instance.CharacterList)
        {
            CharacterManager.Instance.CharacterShortListA.Add(c);
            CharacterManager.Instance.CharacterShortListB.Add(c);
        }
    }

    private void _ProcessItemComparison()
    {
        if (CharacterManager.Instance == null) return;
        // Rebuilt from scratch. Areas 0–4 and 10 count as side A, and every other area, including
        // 11, 12 and 13, counts as side B. Empty areas add null.
        m_itemsInA = new List<Item>();
        m_itemsInB = new List<Item>();
        foreach (Area a in m_areaArray)
        {
            if (a == null) continue;
            if (a.AreaIndex < 5 || a.AreaIndex == 10)
            {
                m_itemsInA.Add(a.ItemInArea);
            }
            else
            {
                m_itemsInB.Add(a.ItemInArea);
            }
        }
        // Iterates a copy made by ToList, because removing from a List while enumerating it throws
        // InvalidOperationException.
        foreach (Character c in CharacterManager.Instance.CharacterShortListA.ToList())
        {
            bool found = false;
            if (c.ItemPreferences == null) return;
            foreach (Item preferenceItem in c.ItemPreferences)
            {
                if (m_itemsInA.Contains(preferenceItem))
                {
                    found = true;
                    break;
                }
            }
            // Example: a character whose only preferred item sits in area 7 stays on list B and is
            // removed from list A.
            if (!found)
            {
                CharacterManager.Instance.CharacterShortListA.Remove(c);
            }
        }
        foreach (Character c in CharacterManager.Instance.CharacterShortListB.ToList())
        {
            bool found = false;
            if (c.ItemPreferences == null) return;
            foreach (Item preferenceItem in c.ItemPreferences)
            {
                if (m_itemsInB.Contains(preferenceItem))
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                CharacterManager.Instance.CharacterShortListB.Remove(c);
            }
        }
    }

    /// <summary>
    /// True when any non-null item in the list matches the character's FavoriteItemIndex; nulls
    /// from empty areas are skipped.
    /// </summary>
    private bool _FavoriteItemCheck(Character person, List<Item> itemList)
    {
        foreach (Item item in itemList)
        {
            if (item != null && item.ItemIndex == person.FavoriteItemIndex)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares CoffeePreference with the slot coffee's CoffeeIndex, so the coffee passed in must
    /// not be null.
    /// </summary>
    private bool _FavoriteCoffeeCheck(Character person, Coffee coffee)
    {
        if (person.CoffeePreference == coffee.CoffeeIndex)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns a chance that the caller compares with its own draw as tempChance &lt;= result. For
    /// waiting characters the chance is graded and isSideA picks the side. For Inside and Left
    /// characters the result is only 0 or 1, decided by frame count and a second, internal random
    /// draw.
    /// </summary>
    private float _CalculateChanceToChange(Character person, bool isSideA)
    {
        switch (person.CurrentState)
        {
            // character is waiting to enter
            case Character.State.ToVisit:
                // The base entry chance scales with power: PowerLevel 250 gives 0.5. A favorite
                // item on this side or a favorite coffee in this side's slot raises it to 1.0.
                float tempPowLevel = person.PowerLevel * 0.002f;
                if (isSideA)
                {
                    if (this._FavoriteItemCheck(person, m_itemsInA))
                    {
                        tempPowLevel = 1.0f;
                    }
                    if (this._FavoriteCoffeeCheck(person, m_coffeeSet[0]))
                    {
                        tempPowLevel = 1.0f;
                    }
                    
                }
                else
                {
                    if (this._FavoriteItemCheck(person, m_itemsInB))
                    {
                        tempPowLevel = 1.0f;
                    }
                    if (this._FavoriteCoffeeCheck(person, m_coffeeSet[1]))
                    {
                        tempPowLevel = 1.0f;
                    }

                }
                return tempPowLevel;

            // character is in cafe
            case Character.State.Inside:
                // A rare guest leaves once more than 6 frames have passed, so it goes at the
                // seventh frame. Uncommon and common guests need more frames and an internal draw
                // below frames/12 or frames/18.
                float randTempValue = UnityEngine.Random.Range(0.0f, 1.0f);
                if (person.RarityIndex == Character.Rarity.Rare)
                {
                    if (person.TimeFramesElapsed > 6)
                    {
                        return 1.0f;
                    }
                    else
                    {
                        return 0.0f;
                    }
                }
                else if (person.RarityIndex == Character.Rarity.Uncommon)
                {
                    // Example: an uncommon guest at 9 frames passes when the draw is below 0.75.
                    // From 13 frames on the bound exceeds 1 and every draw passes.
                    if (person.TimeFramesElapsed > 8 && randTempValue < (person.TimeFramesElapsed / 12.0f))
                    {
                        return 1.0f;
                    }
                    else
                    {
                        return 0.0f;
                    }
                }
                // common
                else
                {
                    // A common guest at 12 frames passes below 12/18, about 0.67. From 19 frames
                    // on every draw passes.
                    if (person.TimeFramesElapsed > 9 && randTempValue < (person.TimeFramesElapsed / 18.0f))
                    {
                        return 1.0f;
                    }
                    else
                    {
                        return 0.0f;
                    }
                }

            // character is about to leave
            case Character.State.Left:
                // A Left character returns to the waiting pool as follows: a rare one after 12
                // frames with a draw below frames/36, an uncommon one after 12 frames below
                // frames/24, and a common one after 4 frames below frames/18.
                float randTempValue2 = UnityEngine.Random.Range(0.0f, 1.0f);
                if (person.RarityIndex == Character.Rarity.Rare)
                {
                    // Example: a rare character at 18 frames passes when the draw is below 0.5,
                    // about half the time.
                    if (person.TimeFramesElapsed > 12 && randTempValue2 < (person.TimeFramesElapsed / 36.0f))
                    {
                        return 1.0f;
                    }
                    else
                    {
                        return 0.0f;
                    }
                }
                else if (person.RarityIndex == Character.Rarity.Uncommon)
                {
                    if (person.TimeFramesElapsed > 12 && randTempValue2 < (person.TimeFramesElapsed / 24.0f))
                    {
                        return 1.0f;
                    }
                    else
                    {
                        return 0.0f;
                    }
                }
                // common
                else
                {
                    if (person.TimeFramesElapsed > 4 && randTempValue2 < (person.TimeFramesElapsed / 18.0f))
                    {
                        return 1.0f;
                    }
                    else
                    {
                        return 0.0f;
                    }
                }
            default:
                return 0;
        }
    }

    /// <summary>
    /// Replays the absence in up to 100 passes. Characters already inside age first. Each pass then
    /// nominates and departs characters per side, seats nominees by item, settles table pairs and
    /// drains coffee. Finally the drops, states and areas are saved and seats that disagree with
    /// states are cleaned up.
    /// </summary>
    private void _ProcessCharacterChance()
    {
        // Returns before any state changes when DataManager reports negative time, so nothing in
        // this method is saved.
        if(DataManager.Instance != null && DataManager.Instance.IsTimeNegative())
        {
            Debug.Log("not computing time negative");
            return;
        }

        System.DateTime currentDate = System.DateTime.Now;
        System.DateTime recordedtime;

        recordedtime = DataManager.Instance.GetRecordedTime();

        // yetAnotherTime works out to recordedtime, so the seed is the elapsed time in whole
        // seconds.
        System.DateTime yetAnotherTime = currentDate.Subtract(currentDate.Subtract(recordedtime));


        UnityEngine.Random.seed = (int)currentDate.Subtract(yetAnotherTime).TotalSeconds;

        System.TimeSpan difference = currentDate  - recordedtime;

        // The pass count is elapsed minutes divided by five, floored, made positive and clamped to
        // 0–100. For example, 37 minutes gives 7, 2 minutes gives 0 and ten hours gives 100.
        int loopNum = Mathf.Clamp(Mathf.Abs(Mathf.FloorToInt((float)difference.TotalMinutes / MINUTES_PER_LOOP)), 0, 100);

		
        // Under the tutorial check no passes run, and the tutorial block after the loop sets the
        // seats instead.
        if(DataManager.Instance != null && DataManager.Instance.Get(DataManager.DataID.PlayerName).ToString() == "\n\n\n\n\n" )//tutorial
        {
            loopNum = 0;
        }

        Debug.Log(loopNum);

        // Before any pass, each Inside character ages one frame. Past 25 frames it is freed from
        // every area, set to Left, counted as a visit and reset to 0 frames.
        for (int i = 0; i < CharacterManager.Instance.CharacterList.Count; ++i)
        {
            if (CharacterManager.Instance.CharacterList[i].CurrentState == Character.State.Inside)
            {
                CharacterManager.Instance.CharacterList[i].TimeFramesElapsed++;
                if (CharacterManager.Instance.CharacterList[i].TimeFramesElapsed > 25)
                {
                    for(int j = 0; j < m_areaArray.Length; ++j)
                    {
                        if(m_areaArray[j] != null && m_areaArray[j].CharacterIndexInArea == CharacterManager.Instance.CharacterList[i].CharacterIndex) {
                            m_areaArray[j].CharacterIndexInArea = -1;
                        }
                    }
                    CharacterManager.Instance.CharacterList[i].CurrentState = Character.State.Left;
                    CharacterManager.Instance.CharacterList[i].VisitedCafe();
                    CharacterManager.Instance.CharacterList[i].TimeFramesElapsed = 0;
                }
            }
        }

        // Maps each admitted character to the item index it came for. It lives across all passes
        // and loses a character only when that character departs with a drop.
        Dictionary<Character, int> entrySet = new Dictionary<Character, int>();
        List<Character> shortList;
        List<Item> itemList = new List<Item>();
        List<Item> itemListB = new List<Item>();
        List<Character> charList = new List<Character>();

        // Only areas 0–11 that are free and hold an item are offered to newcomers, and these lists
        // are built once before the passes. The mirrored areas 12 and 13 are left out, and an area
        // freed during the passes is not added.
        for (int i = 0; i < AREA_OBJECT_COUNT; ++i)
        {
            if (m_areaArray[i].ItemInArea != null && m_areaArray[i].CharacterIndexInArea == -1)
            {


                // Uses the same side split as _ProcessItemComparison for these areas: 0–4 and 10
                // go to side A, 5–9 and 11 to side B.
                if (i < 5 || i == 10)
                {
                    itemList.Add(m_areaArray[i].ItemInArea);
                }
                else
                {
                    itemListB.Add(m_areaArray[i].ItemInArea);
                }

            }
        }

        List<Character> personList = new List<Character>();
        List<Character> charEnterList = new List<Character>();
        float tempChance = 0.0f;
        // Each pass runs side A admissions and departures, then side B if expanded, then seating,
        // table settling, the coffee drain and an early-exit check.
        for (int j = 0; j < loopNum; ++j)
        {

            shortList = new List<Character>();
            charList = new List<Character>();
            personList = new List<Character>();
            charEnterList = new List<Character>();

            // check characters and see if they can come
            int charInCafe = 0;
            // Side A considers only characters remaining on CharacterShortListA and judges them
            // against coffee slot 0.
            foreach (Character c in CharacterManager.Instance.CharacterShortListA)
            {
                // Random.Range(0, 100) yields 0–99, so tempChance runs from 0.00 to 0.99. A draw
                // of exactly 0 still passes a returned 0.0, so each state test has at least a
                // 1-in-100 pass.
                tempChance = (UnityEngine.Random.Range(0, 100) / 100.0f);

                switch (c.CurrentState)
                {
                    case Character.State.ToVisit:
                        // Admission needs the chance test and coffee left in slot 0. Passing only
                        // nominates the character into charEnterList; its state becomes Inside
                        // later, and only if an item seat is found.
                        if (tempChance <= this._CalculateChanceToChange(c, true) && m_coffeeSet[0].GetVolume(0) > 0)
                        {
                            bool condsafe = true;
                            // Character 15 is nominated only when GameParam reports internet and
                            // DataManager reports the daily rewards completed.
                            if (c.CharacterIndex == 15)
                            {
                                condsafe = false;
								
								if(GameParam.IsInternetAvailable && DataManager.Instance.HasCompletedDailyRewards)
								{
                                	condsafe = true;
								}
                            }
                            //(Check if common) || (Check if the item preferenence or fav matches the cafe item preference or fav)
                            bool condA = false;
                            int currCoffeIndex = m_coffeeSet[0].CoffeeIndex;
                            // Common characters qualify with any coffee. Rare and uncommon
                            // characters need a coffee index other than 0 unless that coffee is
                            // their preferred one.
                            switch (c.RarityIndex)
                            {
                                case Character.Rarity.Rare:
                                    if (currCoffeIndex != 0) condA = true;
                                    break;

                                case Character.Rarity.Uncommon:
                                    if (currCoffeIndex != 0) condA = true;
                                    break;

                                case Character.Rarity.Common:
                                    condA = true;
                                    break;
                            }

                            if (condA || c.CoffeePreference == m_coffeeSet[0].CoffeeIndex)
                            {
                                if (condsafe)// safety for daily reward
                                {
                                    c.TimeFramesElapsed = 0;

                                    charEnterList.Add(c);
                                }
                            }
                        }
                        else
                        {
                            // Frames grow only when the chance or coffee test fails. A character
                            // that passes but is refused by condA or condsafe keeps its count.
                            c.TimeFramesElapsed++;
                        }
                        break;

                    case Character.State.Inside:
                        charInCafe++;
                        // A departing character is set to Left at once and queued in charList for
                        // a drop.
                        if (tempChance <= this._CalculateChanceToChange(c, true))
                        {
                            c.CurrentState = Character.State.Left;
                            charList.Add(c);
                        }
                        else
                        {
                            c.TimeFramesElapsed++;
                        }
                        break;

                    case Character.State.Left:
                        // A Left character that passes returns to the waiting pool with its frame
                        // count reset.
                        if (tempChance <= this._CalculateChanceToChange(c, true))
                        {
                            c.CurrentState = Character.State.ToVisit;
                            c.TimeFramesElapsed = 0;
                        }
                        else
                        {
                            c.TimeFramesElapsed++;
                        }
                        break;

                    default:
                        break;
                }
            }
            // Turns each departure into a sale record. A departure whose character holds no area
            // still keeps its Left state, but produces no drop and skips the rest of this loop.
            foreach (Character c in charList)
            {
                Area aSale = new Area();
                aSale.CharacterIndexInArea = c.CharacterIndex;

                if (c.AreaIndex == -1) continue;// skip if char is not in an area
                aSale.ItemInArea = m_areaArray[c.AreaIndex].ItemInArea;
                
                // idling chance coin or gem
                bool gemChance = false;



                // a bit of bias for getting more gems
                float gemRandomizer = UnityEngine.Random.Range(0.0f, 1.0f);
                // Coffee index 3, 4 or 6 in slot 0 adds 0.1 to the gem draw. This raises a common
                // guest's gem chance from 10% to 20% and a rare guest's from 50% to 60%.
                if (m_coffeeSet[0].CoffeeIndex == 3 || m_coffeeSet[0].CoffeeIndex == 4 || m_coffeeSet[0].CoffeeIndex == 6)
                {

                    gemRandomizer = gemRandomizer + 0.1f;
                }
                switch (c.RarityIndex)
                {
                    case Character.Rarity.Rare:
                        gemChance = gemRandomizer > 0.5f;
                        break;

                    case Character.Rarity.Uncommon:
                        gemChance = gemRandomizer > 0.75f;
                        break;

                    case Character.Rarity.Common:
                        gemChance = gemRandomizer > 0.90f;
                        break;
                }

                if (!gemChance)
                {
                    // The coin drop is 5 per frame, capped at 50: 7 frames gives 35, and 10 or
                    // more gives 50.
                    aSale.CoinsInArea = Mathf.Clamp(5 * c.TimeFramesElapsed, 0, 50);
                }
                else
                {
                    // Random.Range with int bounds excludes the upper bound, so a rare guest drops
                    // 2–5 gems, an uncommon one 1–3 and a common one 1–2.
                    switch (c.RarityIndex)
                    {
                        case Character.Rarity.Rare:
                            aSale.GemsInArea = UnityEngine.Random.Range(2, 6);
                            break;

                        case Character.Rarity.Uncommon:

                            aSale.GemsInArea = UnityEngine.Random.Range(1, 4);
                            break;

                        case Character.Rarity.Common:

                            aSale.GemsInArea = UnityEngine.Random.Range(1, 3);
                            break;
                    }
                }
                
                c.VisitedCafe();

                m_salesList.Add(aSale);

                // The frame count, entry and seat are cleared so the area is free and the
                // character can be admitted again later.
                c.TimeFramesElapsed = 0;

                if (entrySet.ContainsKey(c))
                {
                    entrySet.Remove(c);
                }
                m_areaArray[c.AreaIndex].CharacterIndexInArea = -1;
                c.AreaIndex = -1;

            }

            // Each free side-A item offers ItemSize seats. For each seat, the nominees who prefer
            // that item and hold no entry yet are shortlisted.
            for (int e = 0; e < itemList.Count; ++e)
            {
                for (int d = 0; d < itemList[e].ItemSize; ++d)
                {
                    shortList = new List<Character>();
                    // personList is the same list object as charEnterList, not a copy.
                    personList = charEnterList;
                    foreach (Character c in personList)
                    {
                        if (entrySet.ContainsKey(c)) continue; // remove people in already list from shortened list
                        if (c.ItemPreferences.Contains(itemList[e]))
                        {
                            shortList.Add(c);
                        }
                    }

                    Character personToAdd = null;
                    // The default pick is the highest PowerLevel, or the lowest when slot 0 holds
                    // coffee 3, 4 or 6; on a tie the earlier candidate stays.
                    foreach (Character c in shortList)
                    {

                        if (!entrySet.ContainsKey(c))
                        {
                            if (personToAdd == null)
                            {
                                personToAdd = c;
                            }
                            else
                            {
                                // For gem buffs
                                if (m_coffeeSet[0].CoffeeIndex == 3 || m_coffeeSet[0].CoffeeIndex == 4 || m_coffeeSet[0].CoffeeIndex == 6)
                                {
                                    if (c.PowerLevel < personToAdd.PowerLevel)
                                    {
                                        personToAdd = c;
                                    }
                                }
                                else
                                {
                                    if (personToAdd.PowerLevel < c.PowerLevel)
                                    {
                                        personToAdd = c;
                                    }
                                }
                            }

                            // A rare candidate whose favorite is this item takes the seat outright
                            // with coffee 3, 4 or 6, on a coin flip with coffee 1, 2 or 5, and not
                            // by this rule otherwise. A rare candidate without that favorite
                            // clears the pick unless the coffee is 3, 4 or 6, so a later candidate
                            // starts a new pick.
                            if (c.RarityIndex == Character.Rarity.Rare)
                            {
                                if (c.FavoriteItemIndex == itemList[e].ItemIndex)
                                {
                                    if (m_coffeeSet[0].CoffeeIndex == 3 || m_coffeeSet[0].CoffeeIndex == 4 || m_coffeeSet[0].CoffeeIndex == 6)
                                    {
                                        personToAdd = c;
                                    }
                                    else if (m_coffeeSet[0].CoffeeIndex == 1 || m_coffeeSet[0].CoffeeIndex == 2 || m_coffeeSet[0].CoffeeIndex == 5)
                                    {
                                        float randomizer = UnityEngine.Random.Range(0.0f, 1.0f);
                                        if (randomizer > 0.5f)
                                        {
                                            personToAdd = c;
                                        }
                                    }
                                }
                                else
                                {
                                    if (m_coffeeSet[0].CoffeeIndex != 3 && m_coffeeSet[0].CoffeeIndex != 4 && m_coffeeSet[0].CoffeeIndex != 6)
                                    {
                                        personToAdd = null;
                                    }
                                }
                            }
                        }
                    }
                    // The pick is admitted only while it is still waiting. Its entry records the
                    // item index, which the seating step uses to find its area.
                    if (personToAdd != null && !entrySet.ContainsKey(personToAdd) && personToAdd.CurrentState == Character.State.ToVisit)
                    {
                        entrySet.Add(personToAdd, itemList[e].ItemIndex);
                        personToAdd.CurrentState = Character.State.Inside;
                    }
                }
            }

            //Side B
            if ((bool)DataManager.Instance.Get(DataManager.DataID.HasUpgradedCafe))
            {
                // Side B mirrors side A with coffee slot 1, CharacterShortListB and itemListB.
                // charEnterList and charList start fresh, so side-A nominees who found no seat are
                // not carried over.
                charEnterList = new List<Character>();
                charList = new List<Character>();
				charInCafe = 0;
				foreach (Character c in CharacterManager.Instance.CharacterShortListB)
				{
					// Anyone holding an entry, whether admitted on side A this pass or earlier, is
					// skipped, so no character is admitted on both sides.
					if(entrySet.ContainsKey(c)) continue;
					
					// check characters and see if they can come
					tempChance = (UnityEngine.Random.Range(0, 100) / 100.0f);
					
					switch (c.CurrentState)
					{
						case Character.State.ToVisit:
							
							// Slot 1's volume is read with slot number 1.
							if (tempChance <= this._CalculateChanceToChange(c, false) && m_coffeeSet[1].GetVolume(1) > 0)
							{
								//(Check if common) || (Check if the item preferenence or fav matches the cafe item preference or fav)
								bool condA = false;
								int currCoffeIndex = m_coffeeSet[1].CoffeeIndex;
								switch (c.RarityIndex)
								{
									case Character.Rarity.Rare:
										if (currCoffeIndex != 0) condA = true;
										break;
										
									case Character.Rarity.Uncommon:
										if (currCoffeIndex != 0) condA = true;
										break;
										
									case Character.Rarity.Common:
										condA = true;
										break;
								}
								
								if (condA || c.CoffeePreference == m_coffeeSet[1].CoffeeIndex)
								{
									// Here the character-15 check comes after the coffee test
									// rather than before it, with the same outcome.
									bool condsafe = true;
									if (c.CharacterIndex == 15)
									{
										condsafe = false;
										
										if(GameParam.IsInternetAvailable && DataManager.Instance.HasCompletedDailyRewards)
										{
											condsafe = true;
										}
									}
									if (condsafe)// safety for daily reward
									{
										c.TimeFramesElapsed = 0;
										
										charEnterList.Add(c);
									}
								}
							}
							else
							{
								c.TimeFramesElapsed++;
							}
							
							break;
							
						case Character.State.Inside:
							charInCafe++;
							
							if (tempChance <= this._CalculateChanceToChange(c, false))
							{
								c.CurrentState = Character.State.Left;
								charList.Add(c);
							}
							else
							{
								c.TimeFramesElapsed++;
							}
							
							break;
							
						case Character.State.Left:
							if (tempChance <= this._CalculateChanceToChange(c, false))
							{
								c.CurrentState = Character.State.ToVisit;
								c.TimeFramesElapsed = 0;
							}
							else
							{
								c.TimeFramesElapsed++;
							}
							
							break;
							
						default:
							break;
					}
				}
				
                // Side-B departures produce drops by the same rules as side A, with the gem bias
                // taken from slot 1's coffee.
                foreach (Character c in charList)
                {
                    Area aSale = new Area();
                    aSale.CharacterIndexInArea = c.CharacterIndex;

                    if (c.AreaIndex == -1) continue;// skip if char is not in an area
                    aSale.ItemInArea = m_areaArray[c.AreaIndex].ItemInArea;
					
                    // idling chance coin or gem
                    bool gemChance = false;



                    // a bit of bias for getting more gems
                    float gemRandomizer = UnityEngine.Random.Range(0.0f, 1.0f);
                    if (m_coffeeSet[1].CoffeeIndex == 3 || m_coffeeSet[1].CoffeeIndex == 4 || m_coffeeSet[1].CoffeeIndex == 6)
                    {

                        gemRandomizer = gemRandomizer + 0.1f;
                    }
                    switch (c.RarityIndex)
                    {
                        case Character.Rarity.Rare:
                            gemChance = gemRandomizer > 0.5f;
                            break;

                        case Character.Rarity.Uncommon:
                            gemChance = gemRandomizer > 0.75f;
                            break;

                        case Character.Rarity.Common:
                            gemChance = gemRandomizer > 0.90f;
                            break;
                    }

                    if (!gemChance)
                    {
                        aSale.CoinsInArea = Mathf.Clamp(5 * c.TimeFramesElapsed, 0, 50);
                    }
                    else
                    {
                        switch (c.RarityIndex)
                        {
                            case Character.Rarity.Rare:
                                aSale.GemsInArea = UnityEngine.Random.Range(2, 6);
                                break;

                            case Character.Rarity.Uncommon:

                                aSale.GemsInArea = UnityEngine.Random.Range(1, 4);
                                break;

                            case Character.Rarity.Common:

                                aSale.GemsInArea = UnityEngine.Random.Range(1, 3);
                                break;
                        }
                    }
					
                    c.VisitedCafe();

                    m_salesList.Add(aSale);
                    c.TimeFramesElapsed = 0;

                    if (entrySet.ContainsKey(c))
                    {
                        entrySet.Remove(c);
                    }
                    m_areaArray[c.AreaIndex].CharacterIndexInArea = -1;
                    c.AreaIndex = -1;
                }

                // Side-B seats follow the side-A picking rules, judged against slot 1's coffee.
                for (int e = 0; e < itemListB.Count; ++e)
                {
                    for (int d = 0; d < itemListB[e].ItemSize; ++d)
                    {
                        shortList = new List<Character>();
                        personList = charEnterList;
                        foreach (Character c in personList)
                        {
                            if (entrySet.ContainsKey(c)) continue; // remove people in already list from shortened list
                            if (c.ItemPreferences.Contains(itemListB[e]))
                            {
                                shortList.Add(c);
                            }
                        }

                        Character personToAdd = null;
                        foreach (Character c in shortList)
                        {

                            if (!entrySet.ContainsKey(c))
                            {
                                if (personToAdd == null)
                                {
                                    personToAdd = c;
                                }
                                else
                                {

                                    // For gem buffs
                                    if (m_coffeeSet[1].CoffeeIndex == 3 || m_coffeeSet[1].CoffeeIndex == 4 || m_coffeeSet[1].CoffeeIndex == 6)
                                    {
                                        if (c.PowerLevel < personToAdd.PowerLevel)
                                        {
                                            personToAdd = c;
                                        }
                                    }
                                    else
                                    {
                                        if (personToAdd.PowerLevel < c.PowerLevel)
                                        {
                                            personToAdd = c;
                                        }
                                    }
                                }

                                if (c.RarityIndex == Character.Rarity.Rare)
                                {
                                    if (c.FavoriteItemIndex == itemListB[e].ItemIndex)
                                    {
                                        // For gem buffs
                                        if (m_coffeeSet[1].CoffeeIndex == 3 || m_coffeeSet[1].CoffeeIndex == 4 || m_coffeeSet[1].CoffeeIndex == 6)
                                        {
                                            personToAdd = c;
                                        }


                                        // For triple coin, make random
                                        else if (m_coffeeSet[1].CoffeeIndex == 1 || m_coffeeSet[1].CoffeeIndex == 2 || m_coffeeSet[1].CoffeeIndex == 5)
                                        {
                                            float randomizer = UnityEngine.Random.Range(0.0f, 1.0f);
                                            if (randomizer > 0.5f)
                                            {
                                                personToAdd = c;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (m_coffeeSet[1].CoffeeIndex != 3 && m_coffeeSet[1].CoffeeIndex != 4 && m_coffeeSet[1].CoffeeIndex != 6)
                                        {
                                            personToAdd = null;
                                        }
                                    }
                                }
                            }
                        }

                        if (personToAdd != null && !entrySet.ContainsKey(personToAdd) && personToAdd.CurrentState == Character.State.ToVisit)
                        {
                            entrySet.Add(personToAdd, itemListB[e].ItemIndex);
                            personToAdd.CurrentState = Character.State.Inside;
                        }
                    }
                }
            }
            // update area entries
            List<Character> leftList = new List<Character>();
            List<Character> rightList = new List<Character>();
            // For areas 0–9, every entry whose item index matches the area's item is seated there
            // and its item use is counted. Tables and mirrors 10–13 only collect candidates: 10
            // and 12 into leftList, 11 and 13 into rightList. A mirrored item is found in both
            // areas, so Contains keeps each candidate once.
            for (int e = 0; e < m_areaArray.Length; ++e)
            {
                if (e < AREA_OBJECT_COUNT - 2)
                {
                    for (int d = 0; d < entrySet.Count; ++d)
                    {
                        // When one item index sits in several of areas 0–9, the character's
                        // AreaIndex ends at the last matching area, and every match increments the
                        // use count.
                        if (m_areaArray[e].ItemInArea != null && m_areaArray[e].ItemInArea.ItemIndex == entrySet.Values.ElementAt(d))
                        {
                            DataManager.Instance.IncrementItemUseCount(entrySet.Keys.ElementAt(d).CharacterIndex, entrySet.Values.ElementAt(d));
                            m_areaArray[e].CharacterIndexInArea = entrySet.Keys.ElementAt(d).CharacterIndex;
                            entrySet.Keys.ElementAt(d).AreaIndex = e;
                        }
                    }
                }
                else
                {
                    for (int d = 0; d < entrySet.Count; ++d)
                    {
                        if (m_areaArray[e].ItemInArea != null && m_areaArray[e].ItemInArea.ItemIndex == entrySet.Values.ElementAt(d))
                        {
                            if (e == AREA_OBJECT_COUNT - 2 || e == AREA_OBJECT_COUNT)
                            {
                                if(!leftList.Contains(entrySet.Keys.ElementAt(d)))
                                    leftList.Add(entrySet.Keys.ElementAt(d));
                            }
                            else
                            {
                                if (!rightList.Contains(entrySet.Keys.ElementAt(d)))
                                    rightList.Add(entrySet.Keys.ElementAt(d));
                            }
                        }
                    }
                }
            }

            // A candidate that came for its favorite item gets the main table, 10 on the left or
            // 11 on the right. When several do, the last one in the list holds the table's seat.
            bool hasFoundLeftTable = false;
            bool hasFoundRightTable = false;
            foreach (Character c in leftList)
            {
                // entrySet is keyed by the object fetched from CharacterList by CharacterIndex, so
                // this relies on list position equalling CharacterIndex.
                if (entrySet[CharacterManager.Instance.CharacterList[c.CharacterIndex]] == CharacterManager.Instance.CharacterList[c.CharacterIndex].FavoriteItemIndex)
                {
                    DataManager.Instance.IncrementItemUseCount(c.CharacterIndex, entrySet[CharacterManager.Instance.CharacterList[c.CharacterIndex]]);
                    m_areaArray[AREA_OBJECT_COUNT - 2].CharacterIndexInArea = c.CharacterIndex;
                    CharacterManager.Instance.CharacterList[c.CharacterIndex].AreaIndex = AREA_OBJECT_COUNT - 2;
                    hasFoundLeftTable = true;
                }
            }
            foreach (Character c in rightList)
            {
                if (entrySet[CharacterManager.Instance.CharacterList[c.CharacterIndex]] == CharacterManager.Instance.CharacterList[c.CharacterIndex].FavoriteItemIndex)
                {
                    DataManager.Instance.IncrementItemUseCount(c.CharacterIndex, entrySet[CharacterManager.Instance.CharacterList[c.CharacterIndex]]);
                    m_areaArray[AREA_OBJECT_COUNT - 1].CharacterIndexInArea = c.CharacterIndex;
                    CharacterManager.Instance.CharacterList[c.CharacterIndex].AreaIndex = AREA_OBJECT_COUNT - 1;
                    hasFoundRightTable = true;
                }
            }
            int characterIndex = -1;

            // With no favorite match, the first two candidates fill the table and its mirror:
            // leftList[0] takes area 10 and leftList[1] area 12, and likewise 11 and 13 on the
            // right.
            if (!hasFoundLeftTable)
            {
                if (leftList.Count > 0 && leftList[0] != null)
                {
                    characterIndex = leftList[0].CharacterIndex;
                    DataManager.Instance.IncrementItemUseCount(characterIndex, entrySet[CharacterManager.Instance.CharacterList[characterIndex]]);
                    m_areaArray[AREA_OBJECT_COUNT - 2].CharacterIndexInArea = characterIndex;
                    CharacterManager.Instance.CharacterList[characterIndex].AreaIndex = AREA_OBJECT_COUNT - 2;
                }
                if (leftList.Count > 1 && leftList[1] != null)
                {
                    characterIndex = leftList[1].CharacterIndex;
                    DataManager.Instance.IncrementItemUseCount(characterIndex, entrySet[CharacterManager.Instance.CharacterList[characterIndex]]);
                    m_areaArray[AREA_OBJECT_COUNT].CharacterIndexInArea = characterIndex;
                    CharacterManager.Instance.CharacterList[characterIndex].AreaIndex = AREA_OBJECT_COUNT;
                }
            }
            if (!hasFoundRightTable)
            {
                if (rightList.Count > 0 && rightList[0] != null)
                {
                    characterIndex = rightList[0].CharacterIndex;
                    DataManager.Instance.IncrementItemUseCount(characterIndex, entrySet[CharacterManager.Instance.CharacterList[characterIndex]]);
                    m_areaArray[AREA_OBJECT_COUNT - 1].CharacterIndexInArea = characterIndex;
                    CharacterManager.Instance.CharacterList[characterIndex].AreaIndex = AREA_OBJECT_COUNT - 1;
                }
                if (rightList.Count > 1 && rightList[1] != null)
                {
                    characterIndex = rightList[1].CharacterIndex;
                    DataManager.Instance.IncrementItemUseCount(characterIndex, entrySet[CharacterManager.Instance.CharacterList[characterIndex]]);
                    m_areaArray[AREA_OBJECT_COUNT + 1].CharacterIndexInArea = characterIndex;
                    CharacterManager.Instance.CharacterList[characterIndex].AreaIndex = AREA_OBJECT_COUNT + 1;
                }
            }

            // When both the left table and its mirror are occupied, only one occupant stays. If
            // the table item is the first occupant's favorite, the mirror is freed. Otherwise, if
            // it is the second occupant's favorite, the second moves to area 10 and the first
            // loses its area.
            if (m_areaArray[AREA_OBJECT_COUNT - 2] != null && m_areaArray[AREA_OBJECT_COUNT] != null)
            {
                if (m_areaArray[AREA_OBJECT_COUNT - 2].CharacterIndexInArea != -1 && m_areaArray[AREA_OBJECT_COUNT].CharacterIndexInArea != -1)
                {
                    int charIndexA = m_areaArray[AREA_OBJECT_COUNT - 2].CharacterIndexInArea;
                    int charIndexB = m_areaArray[AREA_OBJECT_COUNT].CharacterIndexInArea;
                    if (m_areaArray[AREA_OBJECT_COUNT - 2].ItemInArea != null)
                    {
                        if (m_areaArray[AREA_OBJECT_COUNT - 2].ItemInArea.ItemIndex == CharacterManager.Instance.GetCharacterFromIndex(charIndexA).FavoriteItemIndex)
                        {
                            m_areaArray[AREA_OBJECT_COUNT].CharacterIndexInArea = -1;
                            CharacterManager.Instance.CharacterList[charIndexB].AreaIndex = -1;
                        }
                        else if (m_areaArray[AREA_OBJECT_COUNT - 2].ItemInArea.ItemIndex == CharacterManager.Instance.GetCharacterFromIndex(charIndexB).FavoriteItemIndex)
                        {
                            m_areaArray[AREA_OBJECT_COUNT - 2].CharacterIndexInArea = charIndexB;
                            CharacterManager.Instance.CharacterList[charIndexB].AreaIndex = AREA_OBJECT_COUNT - 2;
                            m_areaArray[AREA_OBJECT_COUNT].CharacterIndexInArea = -1;
                            CharacterManager.Instance.CharacterList[charIndexA].AreaIndex = -1;
                        }
                    }
                }
            }

            // The right pair, 11 and 13, is settled the same way, except that the second
            // occupant's favorite is compared with area 13's item.
            if (m_areaArray[AREA_OBJECT_COUNT - 1] != null && m_areaArray[AREA_OBJECT_COUNT + 1] != null)
            {
                if (m_areaArray[AREA_OBJECT_COUNT - 1].CharacterIndexInArea != -1 && m_areaArray[AREA_OBJECT_COUNT + 1].CharacterIndexInArea != -1)
                {
                    int charIndexA = m_areaArray[AREA_OBJECT_COUNT - 1].CharacterIndexInArea;
                    int charIndexB = m_areaArray[AREA_OBJECT_COUNT + 1].CharacterIndexInArea;
                    if (m_areaArray[AREA_OBJECT_COUNT - 1].ItemInArea != null)
                    {
                        if (m_areaArray[AREA_OBJECT_COUNT - 1].ItemInArea.ItemIndex == CharacterManager.Instance.GetCharacterFromIndex(charIndexA).FavoriteItemIndex)
                        {
                            m_areaArray[AREA_OBJECT_COUNT + 1].CharacterIndexInArea = -1;
                            CharacterManager.Instance.CharacterList[charIndexB].AreaIndex = -1;
                        }
                        else if (m_areaArray[AREA_OBJECT_COUNT + 1].ItemInArea.ItemIndex == CharacterManager.Instance.GetCharacterFromIndex(charIndexB).FavoriteItemIndex)
                        {
                            m_areaArray[AREA_OBJECT_COUNT - 1].CharacterIndexInArea = charIndexB;
                            CharacterManager.Instance.CharacterList[charIndexB].AreaIndex = AREA_OBJECT_COUNT - 1;
                            m_areaArray[AREA_OBJECT_COUNT + 1].CharacterIndexInArea = -1;
                            CharacterManager.Instance.CharacterList[charIndexA].AreaIndex = -1;
                        }
                    }
                }
            }

            // Every pass drains 50 from each slot, never going below 0: a volume of 120 becomes
            // 70, then 20, then 0. isCoffeOut ends true when any slot still has volume.
            bool isCoffeOut = false;
            for (int i = 0; i < m_coffeeSet.Length; ++i)
            {
                if (m_coffeeSet[i] != null)
                {
                    m_coffeeSet[i].SetVolume(i, Mathf.Clamp(m_coffeeSet[i].GetVolume(i) - 50, 0.0f, 9999.0f));
                    if (m_coffeeSet[i].GetVolume(i) > 0)
                    {
                        isCoffeOut = true;
                    }
                }
            }

            bool isPersonInCafe = false;
            for (int i = 0; i < CharacterManager.Instance.CharacterList.Count; ++i)
            {
                if (CharacterManager.Instance.CharacterList[i].CurrentState == Character.State.Inside)
                {
                    isPersonInCafe = true;
                    break;
                }
            }

            // Passes stop early once no slot has coffee and nobody is Inside.
            if (!isCoffeOut && !isPersonInCafe) break;
        }


        // Under the tutorial check, pending drops are discarded and the first character in
        // CharacterList is seated in every area with an item. The cleanup below then leaves that
        // character only in the lowest-numbered of those areas.
        if (DataManager.Instance != null && DataManager.Instance.Get(DataManager.DataID.PlayerName).ToString() == "\n\n\n\n\n" )//tutorial
        {
            m_salesList = new List<Area>();
            for (int e = 0; e < m_areaArray.Length; ++e)
            {
                if (m_areaArray[e].ItemInArea != null)
                {
                    Character c = CharacterManager.Instance.CharacterList[0];
                    m_areaArray[e].CharacterIndexInArea = c.CharacterIndex;
                    c.AreaIndex = e;
                    DataManager.Instance.SetToSeen(c.CharacterIndex);
                    c.CurrentState = Character.State.Inside;
                    c.TimeFramesElapsed = 0;
                    DataManager.Instance.IncrementItemUseCount(c.CharacterIndex, m_areaArray[e].ItemInArea.ItemIndex);
                }
            }
        }

        // Drops are saved before the seat cleanup.
        DataManager.Instance.SaveAreaLog(m_salesList);

        // The state and frame count of every character are written back for the next start.
        foreach (Character c in CharacterManager.Instance.CharacterList) {
            DataManager.Instance.SetCharacterState(c.CharacterIndex, c.CurrentState);
            DataManager.Instance.SetCharacterInterval(c.CharacterIndex, c.TimeFramesElapsed);
        }
        // Cleanup frees seats held by characters that are not Inside. A character found in several
        // areas keeps only the first area in index order.
        List<Character> fixList = new List<Character>();
        foreach (Area area in m_areaArray)
        {
            if (area.CharacterIndexInArea != -1)
            {
                if (CharacterManager.Instance.GetCharacterFromIndex(area.CharacterIndexInArea).CurrentState != Character.State.Inside)
                {
                    area.CharacterIndexInArea = -1;
                }
                else if (CharacterManager.Instance.GetCharacterFromIndex(area.CharacterIndexInArea).CurrentState == Character.State.Inside)
                {
                    if (!fixList.Contains(CharacterManager.Instance.GetCharacterFromIndex(area.CharacterIndexInArea)))
                    {
                        fixList.Add(CharacterManager.Instance.GetCharacterFromIndex(area.CharacterIndexInArea));
                    }
                    else
                    {
                        area.CharacterIndexInArea = -1;
                    }
                }
            }
        }

        // Areas are saved after the cleanup, so the stored seats match the character states.
        DataManager.Instance.SaveArea(m_areaArray);
        // Every Inside character is marked as seen.
        foreach(Character c in CharacterManager.Instance.CharacterList)
        {
            if (c.CurrentState == Character.State.Inside)
            {
                DataManager.Instance.SetToSeen(c.CharacterIndex);
            }
        }
    }

    /// <summary>
    /// For each character whose heart segments stand at exactly 21 and who fails DataManager's
    /// consecutive-interaction check, the segments are set to 18; any other count is left alone.
    /// </summary>
    private void _CheckInteractionConsecutivePerCharacter()
    {
        if (DataManager.Instance == null) return;
        foreach (Character c in CharacterManager.Instance.CharacterList)
        {
            if (DataManager.Instance.GetSenpaiHeartSegments(c.CharacterIndex) == 21 && !DataManager.Instance.IsSenpaiConsecutiveInteractionPlayer(c.CharacterIndex))
            {
                DataManager.Instance.SetSenpaiHeartSegments(c.CharacterIndex, 18);
            }
        }
    }
    #endregion

    #region Operation and Manipulation

    /// <summary>
    /// Adds the coins dropped by the people in the cafe to the current balance.
    /// </summary>
    public void CollectSales()
    {
        // A null list returns before the batch is opened.
        if (m_salesList == null) return;

        // The payout and the emptied log are saved between setting IsBatchCommit and
        // ExecuteBatchCommands.
        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.IsBatchCommit = true;
        }

        // Sums every non-null record. For example, records of 35 coins, 50 coins and 3 gems pay 85
        // coins and 3 gems; a zero total is ignored by AddCoins and AddGems.
        int totalCoinDrop = 0;
        int totalGemDrop = 0;
        foreach (Area a in m_salesList)
        {
            if (a != null)
            {
                totalCoinDrop += a.CoinsInArea;
                totalGemDrop += a.GemsInArea;
            }
        }
        this.AddCoins(totalCoinDrop);
        this.AddGems(totalGemDrop);

        // A new list replaces the old one, so a reference taken earlier from SalesListArea still
        // holds the paid records.
        m_salesList = new List<Area>();
        DataManager.Instance.SaveAreaLog(m_salesList);

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.ExecuteBatchCommands();
        }
    }

    /// <summary>
    /// Scans all fourteen areas, mirrored areas 12 and 13 included, for the character index.
    /// </summary>
    public bool IsCharacterInCafe(int index)
    {
        foreach(Area a in m_areaArray)
        {
            if(a.CharacterIndexInArea == index)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Amounts of zero or below are ignored, as is a missing DataManager.
    /// </summary>
    public void AddCoins(int coins)
    {
        if (coins > 0 && DataManager.Instance != null)
        {
            DataManager.Instance.IncreaseCoins(coins);
        }
    }

    /// <summary>
    /// Same guard as AddCoins: amounts of zero or below and a missing DataManager are ignored.
    /// </summary>
    public void SubCoins(int coins)
    {
        if (coins > 0 && DataManager.Instance != null)
        {
            DataManager.Instance.DecreaseCoins(coins);
        }
    }

    /// <summary>
    /// Same guard for gems as for coins.
    /// </summary>
    public void AddGems(int gems)
    {
        if (gems > 0 && DataManager.Instance != null)
        {
            DataManager.Instance.IncreaseGems(gems);
        }
    }

    public void SubGems(int gems)
    {
        if (gems > 0 && DataManager.Instance != null)
        {
            DataManager.Instance.DecreaseGems(gems);
        }
    }

    /// <summary>
    /// Equips the coffee in slot index (0 for side A, 1 for side B), fills that slot's volume to
    /// FullVolume and saves both slots. A null coffee is ignored.
    /// </summary>
    public void SetCoffee(Coffee coffee, int index)
    {
        if (coffee == null) return;
        m_coffeeSet[index] = coffee;
        m_coffeeSet[index].SetVolume(index, m_coffeeSet[index].FullVolume);

		if(DataManager.Instance != null)
		{
			DataManager.Instance.SaveEquippedCoffeeIndex(m_coffeeSet[0],m_coffeeSet[1]);
		}
    }

	/// <summary>
	/// An empty name or the current name is ignored. The new name is held in memory only, since
	/// nothing here saves it.
	/// </summary>
	public void RenameCafe(string newName)
	{
		if (newName == string.Empty || newName == m_cafeName) return;
		m_cafeName = newName;
	}

    /// <summary>
    /// Clears only the first area, in index order, holding this exact Item instance. Area items are
    /// shared from m_itemList, so each call clears one area even when the same item sits in
    /// several.
    /// </summary>
    public void RemoveItemInArea(Item item)
    {
        if (item == null) return;

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.IsBatchCommit = true;
        }

        foreach (Area a in m_areaArray)
        {
            if (a != null && a.ItemInArea == item)
            {
                // A seated character pays a small drop of 1–10 coins, since the int Range excludes
                // 11. It is sent to Left with its frames reset and a visit counted, and that state
                // is saved at once.
                if (a.CharacterIndexInArea > -1)
                {
                    Area area = new Area();
                    area.ItemInArea = a.ItemInArea;
                    area.CharacterIndexInArea = a.CharacterIndexInArea;
                    area.CoinsInArea = UnityEngine.Random.Range(1, 11);
                    m_salesList.Add(area);

                    CharacterManager.Instance.CharacterList[a.CharacterIndexInArea].CurrentState = Character.State.Left;
                    CharacterManager.Instance.CharacterList[a.CharacterIndexInArea].TimeFramesElapsed = 0;
					CharacterManager.Instance.CharacterList[a.CharacterIndexInArea].VisitedCafe();
                    DataManager.Instance.SetCharacterState(a.CharacterIndexInArea, Character.State.Left);
                    DataManager.Instance.SetCharacterInterval(a.CharacterIndexInArea, 0);
                }

                a.ItemInArea = null;
                a.CharacterIndexInArea = -1;
                break;
            }
        }
        // The sales log is saved even when no area held the item.
        DataManager.Instance.SaveAreaLog(m_salesList);

        // m_itemsInCafe is rebuilt from all areas before the areas and character data are saved.
        m_itemsInCafe = new List<Item>();
        for (int i = 0; i < m_areaArray.Length; ++i)
        {
            if (m_areaArray[i].ItemInArea != null)
            {
                m_itemsInCafe.Add(m_areaArray[i].ItemInArea);
            }
        }
        DataManager.Instance.SaveArea(m_areaArray);
        DataManager.Instance.SaveCharacterData();

        if (DatabaseManager.Instance != null)
        {
            DatabaseManager.Instance.ExecuteBatchCommands();
        }
    }

    /// <summary>
    /// Places an item after clearing whatever the area holds and keeps each table consistent with
    /// its mirror and the shelves it covers. An index at or past fourteen, a null area or a null
    /// item changes nothing.
    /// </summary>
    public void SetItemInArea(int areaIndex, Item item)
    {
        if (areaIndex >= m_areaArray.Length) return;

        if (m_areaArray[areaIndex] == null) return;

        if (item == null) return;

        if (m_areaArray[areaIndex].ItemInArea != null)
        {
            RemoveItemInArea(m_areaArray[areaIndex].ItemInArea);
        }

        // Placing on table 10 clears its mirror 12 and shelves 3 and 4, then copies the item into
        // 12 with its seat free.
        if (areaIndex == AREA_OBJECT_COUNT - 2)
        {
            if (m_areaArray[AREA_OBJECT_COUNT].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[AREA_OBJECT_COUNT].ItemInArea);
            }
            if (m_areaArray[3].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[3].ItemInArea);
            }
            if (m_areaArray[4].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[4].ItemInArea);
            }
            m_areaArray[AREA_OBJECT_COUNT].ItemInArea = item;
            m_areaArray[AREA_OBJECT_COUNT].CharacterIndexInArea = -1;
        }

        // Placing on shelf 3 or 4 clears table 10 and mirror 12, so the left table and those
        // shelves never hold items together.
        if (areaIndex == 3 || areaIndex == 4)
        {
            if (m_areaArray[AREA_OBJECT_COUNT - 2].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[AREA_OBJECT_COUNT - 2].ItemInArea);
            }
            if (m_areaArray[AREA_OBJECT_COUNT].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[AREA_OBJECT_COUNT].ItemInArea);
            }
        }

        // Table 11 mirrors into 13 and excludes shelves 8 and 9 in the same way.
        if (areaIndex == AREA_OBJECT_COUNT - 1)
        {
            if (m_areaArray[AREA_OBJECT_COUNT + 1].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[AREA_OBJECT_COUNT + 1].ItemInArea);
            }

            if (m_areaArray[8].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[8].ItemInArea);
            }

            if (m_areaArray[9].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[9].ItemInArea);
            }
            m_areaArray[AREA_OBJECT_COUNT + 1].ItemInArea = item;
            m_areaArray[AREA_OBJECT_COUNT + 1].CharacterIndexInArea = -1;
        }

        if (areaIndex == 8 || areaIndex == 9)
        {
            if (m_areaArray[AREA_OBJECT_COUNT - 1].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[AREA_OBJECT_COUNT - 1].ItemInArea);
            }

            if (m_areaArray[AREA_OBJECT_COUNT + 1].ItemInArea != null)
            {
                RemoveItemInArea(m_areaArray[AREA_OBJECT_COUNT + 1].ItemInArea);
            }
        }

        // The target seat is emptied too, so no character sits at a newly placed item.
        m_areaArray[areaIndex].ItemInArea = item;
        m_areaArray[areaIndex].CharacterIndexInArea = -1;

        m_itemsInCafe = new List<Item>();
        for (int i = 0; i < m_areaArray.Length; ++i)
        {
            if (m_areaArray[i].ItemInArea != null)
            {
                m_itemsInCafe.Add(m_areaArray[i].ItemInArea);
            }
        }
        // Areas are saved, and the confirm sound plays only when a SoundManager exists.
        DataManager.Instance.SaveArea(m_areaArray);

        if(SoundManager.Instance != null) SoundManager.Instance.PlaySFX(SoundManager.SfxID.Confirm);
    }

    #endregion

    #region DB Operations

    /// <summary>
    /// Parses each coffee row: column 1 is the name, 2 the volume, 3 the cost and 4 the currency.
    /// If the database or its rows are null, m_coffeeList keeps its previous value.
    /// </summary>
    private void _LoadCoffeeFromDB()
    {
        string[] rowsCoffee = null;

        m_database = GameManager.Instance.GetDatabase;

        if (m_database != null)
        {
            rowsCoffee = m_database.CoffeeData;
        }

        if (rowsCoffee != null)
        {
            m_coffeeList = new List<Coffee>();
            if (m_coffeeList != null)
            {
                for (int i = 0; i < rowsCoffee.Length; ++i)
                {
                    string coffeName = this._GetStringInRow(1, rowsCoffee[i]);
                    // Int32.Parse throws FormatException on a non-numeric cell, which aborts
                    // initialization.
                    int coffeVolume = Int32.Parse(this._GetStringInRow(2, rowsCoffee[i]));
                    int coffeCost = Int32.Parse(this._GetStringInRow(3, rowsCoffee[i]));
                    string coffeCur = this._GetStringInRow(4, rowsCoffee[i]);
                    Coffee.CurrencyType cType = Coffee.CurrencyType.NONE;

                    // Only the exact text coin gives COIN; any other value, an empty cell
                    // included, gives GEM.
                    if (coffeCur == "coin") {
                        cType = Coffee.CurrencyType.COIN;
                    }
                    else
                    {
                        cType = Coffee.CurrencyType.GEM;
                    }
                    m_coffeeList.Add(new Coffee(i, coffeName, coffeVolume, coffeCost, cType));
                }
            }
        }
    }

    /// <summary>
    /// Uses the same row layout as coffee plus column 5, where 1 sets the item's flag and any other
    /// number clears it.
    /// </summary>
    private void _LoadItemsFromDB()
    {
        string[] rowsItem = null;
        m_database = GameManager.Instance.GetDatabase;

        if (m_database != null)
        {
            rowsItem = m_database.ItemData;
        }

        if (rowsItem != null)
        {
            m_itemList = new List<Item>();

            if (m_itemList != null)
            {
                for (int i = 0; i < rowsItem.Length; ++i)
                {
                    string itemName = this._GetStringInRow(1, rowsItem[i]);
                    int itemSize = Int32.Parse(this._GetStringInRow(2, rowsItem[i]));
                    int itemCost = Int32.Parse(this._GetStringInRow(3, rowsItem[i]));
                    string itemCur = this._GetStringInRow(4, rowsItem[i]);
                    int itemBool = Int32.Parse(this._GetStringInRow(5, rowsItem[i]));
                    Item.CurrencyType cType = Item.CurrencyType.NONE;

                    if (itemCur == "coin")
                    {
                        cType = Item.CurrencyType.COIN;
                    }
                    else
                    {
                        cType = Item.CurrencyType.GEM;
                    }
                    Item item = new Item(i, itemName, itemSize, itemCost, cType, itemBool == 1);

                    m_itemList.Add(item);
                }
            }
        }
    }

    /// <summary>
    /// Row i of the preference table belongs to CharacterList[i], and a 1 in column j+1 adds
    /// m_itemList[j] to that character's preferences. This must run after _LoadItemsFromDB, and the
    /// table needs at least as many rows as there are characters.
    /// </summary>
    private void _LoadItemPreferenceFromDB()
    {
        string[] rowsChar = null;
        m_database = GameManager.Instance.GetDatabase;

        if (m_database != null)
        {
            rowsChar = m_database.ItemPreferenceData;
        }

        if (rowsChar != null)
        {

            for (int i = 0; i < CharacterManager.Instance.CharacterList.Count; ++i)
            {
                Character c = CharacterManager.Instance.CharacterList[i];
                // Preferences are replaced, not merged, each time this runs.
                c.ItemPreferences = new List<Item>();

                if (c.ItemPreferences != null)
                {
                    for (int j = 0; j < m_itemList.Count; ++j)
                    {
                        if (this._GetStringInRow(j + 1, rowsChar[i]) == "1")
                        {
                            c.ItemPreferences.Add(m_itemList[j]);
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Returns the 1-based column colNum of a pipe-separated row. Example: for 3|Latte|200|50|coin,
    /// column 2 is Latte and column 5 is coin.
    /// </summary>
    private string _GetStringInRow(int colNum, string row)
    {
        for (int i = 1; i < colNum; ++i)
        {
            // When no pipe remains, IndexOf returns -1 and Substring(0) keeps the row unchanged,
            // so asking past the last column returns the last field.
            row = row.Substring(row.IndexOf('|') + 1);
        }
        // A field that starts with a quote is returned without its quotes, cut at the last quote
        // in the remaining row. For "Iced Tea"|10, column 1 gives Iced Tea.
        if (row.Length > 0 && row[0] == '"') {
            row = row.Substring(1, row.LastIndexOf('"') - 1);
            return row;
        }

        if (row.IndexOf('|') >= 0)
        {
            row = row.Substring(0, row.IndexOf('|'));
        }
        
        return row;
    }

    #endregion

    private void DebugLogEditor(string log)
    {
    }

    private void DebugLogEditor(int log)
    {
    }

    #endregion
}
