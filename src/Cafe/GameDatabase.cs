/*
 * Keeps the café's fixed tables as static literals and hands coffee and item rows out as
 * pipe-separated strings, with sprite arrays laid out in the same index order. Each senpai's liked
 * items are stored as a short list of item indexes and expanded on every read into a fixed-width
 * row of 0 and 1 flags. Area names and reversed themes are plain index and membership lookups.
 * CHAR_ANIM is built once during static initialization, sized by CharacterManager.MAX_NUM_SENPAI
 * so that its slots line up with character indexes.
 */
using System.Collections.Generic;

/// <summary>
/// The café's fixed data: coffee, items, the items each senpai prefers, themes, areas and the senpai's
/// item animations. Rows are "|"-separated, as Cafe parses them.
/// </summary>
public class GameDatabase
{
    #region Constant Values
    /// <summary>
    /// Equals the number of rows in s_itemData and of entries in ITEM_SPRITES, so valid item
    /// indexes run from 0 to 69. It also sets the width of every ItemPreferenceData row. A
    /// preference index of 70 or more would never show up in those rows, because the column loop
    /// stops at 69.
    /// </summary>
    public const int ITEM_COUNT = 70;

    // as InventoryScene's GameParam.CafeThemeNames order them
    public static readonly string[] CAFE_THEME_NAMES =
    {
        "Beige", "Beige 2", "Cream", "Green", "Pink", "Turquoise", "Blue", "Brown", "Red", "Red 2", "Orange"
    };

    // gems; the first theme is the café's own
    public static readonly int[] CAFE_THEME_PRICES = { 0, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80 };

    // themes whose two coffee counters are swapped
    private static readonly int[] s_reversedThemes = { 1, 4, 5, 6, 10 };

    /// <summary>
    /// Fourteen names: five left areas, five right areas, then the table areas. GetAreaName accepts
    /// 0..13 only.
    /// </summary>
    private static readonly string[] s_areaNames =
    {
        "Left 1", "Left 2", "Left 3", "Left Small 1", "Left Small 2",
        "Right 1", "Right 2", "Right 3", "Right Small 1", "Right Small 2",
        "Left Table", "Right Table", "Left Table Seat 2", "Right Table Seat 2"
    };

    // items a senpai sits on
    public static readonly List<int> SITTABLE_ITEMS = new List<int> { 1, 11, 12, 13, 14, 15, 16, 48, 58, 59, 60 };

    // per senpai: item index -> animation played on it
    public static readonly Dictionary<int, string>[] CHAR_ANIM = _CreateCharacterAnimations();

    // senpai with a second face at five hearts
    public static readonly Dictionary<int, SVGAssetID> SPECIALFACES = new Dictionary<int, SVGAssetID>
    {
        { 8, SVGAssetID.Delinquent_Senpai_SPECIALFACE },
        { 11, SVGAssetID.Goat_Senpai_SPECIALFACE },
        { 15, SVGAssetID.Crammer_Senpai_SPECIALFACE },
    };

    // name|volume|cost|currency: one row per coffee, Co_id order
    private static readonly string[] s_coffeeData =
    {
        "Basic Beans|300|0|coin",
        "Premium Beans|600|100|coin",
        "Gourmet Beans|900|250|coin",
        "Golden Beans|600|10|gem",
        "Magic Beans|900|20|gem",
        "Mega Gourmet Beans|1800|600|coin",
        "Mega Magic Beans|1800|40|gem",
    };

    /// <summary>
    /// One sprite per s_coffeeData row, seven in all; Coffee.GetSprite indexes it by CoffeeIndex,
    /// so a new coffee row needs a sprite at the same position.
    /// </summary>
    public static readonly SpriteID[] COFFEE_SPRITES =
    {
        SpriteID.Basic_Beans, SpriteID.Premium_Beans, SpriteID.Gourmet_Beans, SpriteID.Golden_Beans,
        SpriteID.Magic_Beans, SpriteID.Mega_Gourmet_Beans, SpriteID.Mega_Magic_Beans,
    };

    // name|size (senpai at once)|cost|currency|on a table (1): one row per item, I_id order
    private static readonly string[] s_itemData =
    {
        "Stuffed Bear|1|150|coin|0", // 0
        "Reclining Chair|1|400|coin|0", // 1
        "Guitar|1|500|coin|0", // 2
        "Grand Piano|1|1500|coin|0", // 3
        "PC Station|1|1200|coin|0", // 4
        "Fancy Tea Set|2|300|coin|1", // 5
        "Cute Tea Set|2|250|coin|1", // 6
        "Traditional Tea Set|2|300|coin|1", // 7
        "White Tea Set|2|200|coin|1", // 8
        "Large Bookshelf|1|600|coin|0", // 9
        "Small Bookshelf|1|300|coin|0", // 10
        "Soft Armchair|1|350|coin|0", // 11
        "Leather Armchair|1|500|coin|0", // 12
        "Frilly Armchair|1|450|coin|0", // 13
        "L Sofa Set|1|900|coin|0", // 14
        "Pink Sofa|1|600|coin|0", // 15
        "Brown Sofa|1|550|coin|0", // 16
        "Flower Painting|1|250|coin|0", // 17
        "Kanji Painting|1|250|coin|0", // 18
        "Painting of a Lady|1|400|coin|0", // 19
        "Chocolate Cookies|2|100|coin|1", // 20
        "Buttermilk Cookies|2|100|coin|1", // 21
        "Vanilla Cupcakes|2|120|coin|1", // 22
        "Chocolate Cupcakes|2|120|coin|1", // 23
        "Strawberry Shortcake|2|200|coin|1", // 24
        "Flower Vase|1|100|coin|0", // 25
        "Rose Vase|1|150|coin|0", // 26
        "Bonsai Plant|1|300|coin|0", // 27
        "Small Orange Tree|1|350|coin|0", // 28
        "Taiko Drum|1|800|coin|0", // 29
        "Pet Cat|1|20|gem|0", // 30
        "Pet Dog|1|20|gem|0", // 31
        "Pink Frilly Table Cloth|2|150|coin|1", // 32
        "Plain Blue Table Cloth|2|100|coin|1", // 33
        "Plain White Table Cloth|2|100|coin|1", // 34
        "Chess Set|2|400|coin|1", // 35
        "Ice Cream Machine|1|15|gem|0", // 36
        "Jukebox|1|20|gem|0", // 37
        "Gumball Machine|1|10|gem|0", // 38
        "Brown Pillow|1|80|coin|0", // 39
        "Yellow Pillow|1|80|coin|0", // 40
        "Fluffy Pink Pillow|1|120|coin|0", // 41
        "Mirror|1|300|coin|0", // 42
        "Basketball|1|150|coin|0", // 43
        "Pumpkin Soup|2|150|coin|1", // 44
        "Miso Soup|2|150|coin|1", // 45
        "Chocolate Cake|2|250|coin|1", // 46
        "Heart Balloons|1|10|gem|0", // 47
        "Heart Couch|1|25|gem|0", // 48
        "Heart Shaped Cookies|2|10|gem|1", // 49
        "Heart Chocolates|2|15|gem|1", // 50
        "Afternoon Tea Set|2|15|gem|1", // 51
        "White Day Chairs|1|25|gem|0", // 52
        "Alpaca Stuffed Toy|1|15|gem|0", // 53
        "Fondue Set|2|15|gem|1", // 54
        "Vase of Roses|1|10|gem|0", // 55
        "Monkey Stuffed Toy|1|15|gem|0", // 56
        "Banana Split|2|10|gem|1", // 57
        "Banana Sofa|1|20|gem|0", // 58
        "Egg Chair|1|20|gem|0", // 59
        "Big Chick Chair|1|25|gem|0", // 60
        "Chocolate Bunny|1|10|gem|0", // 61
        "Egg Basket|1|10|gem|0", // 62
        "Dango|2|10|gem|1", // 63
        "Sakura Mochi|2|10|gem|1", // 64
        "Luxury Bento|2|20|gem|1", // 65
        "Tea Ceremony Set|2|25|gem|1", // 66
        "Bush|1|15|gem|0", // 67
        "Strawberry Parfait|2|15|gem|1", // 68
        "Mat with Food|1|25|gem|0", // 69
    };

    /// <summary>
    /// Indexed by item index, fourteen groups of five, for example 48 (Heart Couch) gives
    /// Heart_Couch_L. A new row in s_itemData needs its sprite at the same position, plus a raise
    /// of ITEM_COUNT.
    /// </summary>
    public static readonly SpriteID[] ITEM_SPRITES =
    {
        SpriteID.Stuffed_Bear, SpriteID.Reclining_Chair, SpriteID.Guitar, SpriteID.Grand_Piano, SpriteID.PC_Station,
        SpriteID.Fancy_Tea_Set, SpriteID.Cute_Tea_Set, SpriteID.Traditional_Tea_Set, SpriteID.White_Tea_Set, SpriteID.Large_Bookshelf,
        SpriteID.Small_Bookshelf, SpriteID.Soft_Armchair, SpriteID.Leather_Armchair, SpriteID.Frilly_Armchair, SpriteID.L_Sofa_Set,
        SpriteID.Pink_Sofa, SpriteID.Brown_Sofa, SpriteID.Flower_Painting, SpriteID.Kanji_Painting, SpriteID.Painting_of_a_Lady,
        SpriteID.Chocolate_Cookies, SpriteID.Buttermilk_Cookies, SpriteID.Vanilla_Cupcakes, SpriteID.Chocolate_Cupcakes, SpriteID.Strawberry_Shortcake,
        SpriteID.Flower_Vase, SpriteID.Rose_Vase, SpriteID.Bonsai_Plant, SpriteID.Small_Orange_Tree, SpriteID.Taiko_Drum,
        SpriteID.Pet_Cat, SpriteID.Pet_Dog, SpriteID.Pink_Frilly_Table_Cloth, SpriteID.Plain_Blue_Table_Cloth, SpriteID.Plain_White_Table_Cloth,
        SpriteID.Chess_Set, SpriteID.Ice_Cream_Machine, SpriteID.Jukebox, SpriteID.Gumball_Machine, SpriteID.Brown_Pillow,
        SpriteID.Yellow_Pillow, SpriteID.Fluffy_Pink_Pillow, SpriteID.Mirror, SpriteID.Basketball, SpriteID.Pumpkin_Soup,
        SpriteID.Miso_Soup, SpriteID.Chocolate_Cake, SpriteID.Heart_Balloons, SpriteID.Heart_Couch_L, SpriteID.Heart_Shaped_Cookies,
        SpriteID.Heart_Chocolates, SpriteID.Teaset_Afternoon, SpriteID.White_Day_Chairs, SpriteID.AlpaccaToy, SpriteID.FondueSet,
        SpriteID.VaseOfRoses, SpriteID.Monkey, SpriteID.BananaSplit, SpriteID.BananaSofa, SpriteID.EggChair,
        SpriteID.BigChickChair, SpriteID.ChocoBunny, SpriteID.EggBasket, SpriteID.Dango, SpriteID.SakuraMochi,
        SpriteID.LuxuryBento, SpriteID.TeaCeremony, SpriteID.Bush, SpriteID.StrawberryParfait, SpriteID.MatWithFood,
    };

    // items each senpai likes, by character index; the first is his favorite
    private static readonly int[][] s_itemPreferences =
    {
        new int[] { 9, 10, 5, 8, 11, 27, 35, 19 },
        new int[] { 38, 0, 22, 23, 24, 36, 41, 6, 56, 59, 60, 61, 62 },
        new int[] { 1, 11, 15, 16, 39, 40, 30, 14, 58 },
        new int[] { 17, 18, 19, 25, 26, 42, 12, 7 },
        new int[] { 29, 37, 45, 28, 20, 63, 64, 16 },
        new int[] { 36, 4, 37, 35, 10, 12, 38, 24 },
        new int[] { 4, 37, 38, 36, 20, 39, 40, 57 },
        new int[] { 24, 20, 21, 22, 23, 44, 46, 54, 57 },
        new int[] { 31, 30, 37, 43, 16, 40, 12, 45, 59, 60, 61, 62 },
        new int[] { 43, 36, 44, 20, 16, 31, 37, 39 },
        new int[] { 42, 13, 3, 26, 5, 15, 47, 41 },
        new int[] { 28, 27, 25, 40, 33, 21, 39, 67 },
        new int[] { 18, 7, 27, 45, 9, 33, 63, 66 },
        new int[] { 5, 8, 34, 13, 3, 51, 19, 26 },
        new int[] { 35, 9, 12, 34, 8, 10, 19, 45 },
        new int[] { 10, 9, 4, 21, 11, 44, 35, 36 },
        new int[] { 41, 15, 26, 42, 6, 32, 23, 47, 53 },
        new int[] { 2, 3, 37, 12, 16, 46, 31, 40 },
        new int[] { 3, 12, 9, 8, 35, 46, 14, 17 },
        new int[] { 0, 30, 6, 22, 40, 25, 32, 20, 53 },
        new int[] { 7, 8, 27, 25, 11, 45, 19, 24 },
        new int[] { 26, 14, 13, 47, 48, 46, 55, 42, 52 },
        new int[] { 50, 47, 48, 49, 51, 52, 26, 55 },
        new int[] { 66, 63, 64, 7, 27, 69, 65, 18 },
        new int[] { 64, 63, 65, 67, 69, 7, 28, 68 },
        new int[] { 67, 63, 65, 69, 64, 28, 30, 27 },
    };
    #endregion

    #region Accessors
    /// <summary>
    /// Returns the shared static array, not a copy. Every GameDatabase instance sees the same rows,
    /// and writing into the returned array changes them for all callers.
    /// </summary>
    public string[] CoffeeData
    {
        get { return s_coffeeData; }
    }

    /// <summary>
    /// Same sharing as CoffeeData.
    /// </summary>
    public string[] ItemData
    {
        get { return s_itemData; }
    }

    // one row per senpai: "1" in column j + 1 when he likes item j
    public string[] ItemPreferenceData
    {
        // Builds new strings on every read, scanning each senpai's list once per item: 26 rows of
        // 70 columns. For senpai 0, whose list is {9, 10, 5, 8, 11, 27, 35, 19}, columns 5, 8, 9,
        // 10, 11, 19, 27 and 35 are "1" and the other 62 are "0". The favorite-first order of each
        // list is lost in this form.
        get
        {
            string[] rows = new string[s_itemPreferences.Length];
            for (int i = 0; i < rows.Length; ++i)
            {
                string[] cols = new string[ITEM_COUNT];
                for (int j = 0; j < ITEM_COUNT; ++j)
                {
                    // A linear scan of the senpai's list, so an item listed twice still gives a
                    // single "1".
                    cols[j] = System.Array.IndexOf(s_itemPreferences[i], j) >= 0 ? "1" : "0";
                }
                // Seventy fields give 69 separators and no trailing one.
                rows[i] = string.Join("|", cols);
            }
            return rows;
        }
    }
    #endregion

    #region Methods
    public static string GetAreaName(int index)
    {
        // An index outside 0..13 throws IndexOutOfRangeException.
        return s_areaNames[index];
    }

    /// <summary>
    /// A membership test only: theme 4 (Pink) gives true and theme 0 (Beige) gives false. An index
    /// that names no theme, such as 99 or -1, gives false instead of throwing.
    /// </summary>
    public static bool IsThemeReversed(int themeIndex)
    {
        return System.Array.IndexOf(s_reversedThemes, themeIndex) >= 0;
    }

    // every senpai kneels on the pillows
    private static Dictionary<int, string>[] _CreateCharacterAnimations()
    {
        // One slot per senpai, so CHAR_ANIM[i] belongs to character index i.
        Dictionary<int, string>[] anims = new Dictionary<int, string>[CharacterManager.MAX_NUM_SENPAI];
        for (int i = 0; i < anims.Length; ++i)
        {
            // Each senpai gets a separate dictionary, so adding an item animation for one senpai
            // leaves the others unchanged. Keys 39, 40 and 41 are the Brown, Yellow and Fluffy
            // Pink pillows in s_itemData. Indexing the dictionary with any other item throws
            // KeyNotFoundException, so a lookup for an item with no entry must use TryGetValue or
            // ContainsKey.
            anims[i] = new Dictionary<int, string> { { 39, "Kneeling" }, { 40, "Kneeling" }, { 41, "Kneeling" } };
        }
        return anims;
    }
    #endregion
}
