/// <summary>
/// A spot of the café: the item placed there and the senpai using it; a sales log entry is an Area
/// holding the coins or gems that a leaving senpai dropped.
/// </summary>
public class Area
{
    private int m_areaIndex = -1;
    private string m_areaName;
    private Item m_itemInArea;
    private int m_characterIndexInArea = -1;
    private int m_coinsInArea;
    private int m_gemsInArea;

    public Area()
    {
    }

    public Area(int areaIndex, string areaName, Item item)
    {
        m_areaIndex = areaIndex;
        m_areaName = areaName;
        m_itemInArea = item;
    }

    public int AreaIndex
    {
        get { return m_areaIndex; }
    }

    public Item ItemInArea
    {
        get { return m_itemInArea; }
        set { m_itemInArea = value; }
    }

    public int CharacterIndexInArea
    {
        get { return m_characterIndexInArea; }
        set { m_characterIndexInArea = value; }
    }

    public int CoinsInArea
    {
        get { return m_coinsInArea; }
        set { m_coinsInArea = value; }
    }

    public int GemsInArea
    {
        get { return m_gemsInArea; }
        set { m_gemsInArea = value; }
    }
}
