using UnityEngine;

/// <summary>
/// A coffee bean pack (GameDatabase.CoffeeData row): the player owns a count of each and equips one
/// in each of the café's two coffee slots, whose volume the senpai drink.
/// </summary>
public class Coffee : Item
{
    // volume left in each of the two coffee slots (DataManager loads and saves them)
    private static float[] s_volumes = new float[2];

    private int m_fullVolume;
    private int m_count;

    public Coffee(int index, string name, int volume, int cost, CurrencyType currency)
        : base(index, name, 1, cost, currency, false)
    {
        m_fullVolume = volume;
    }

    public int CoffeeIndex
    {
        get { return ItemIndex; }
    }

    public string CoffeeName
    {
        get { return ItemName; }
    }

    public int Cost
    {
        get { return ItemCost; }
    }

    public int FullVolume
    {
        get { return m_fullVolume; }
    }

    public int Count
    {
        get { return m_count; }
    }

    public override Sprite GetSprite
    {
        get { return ResourceLoader.GetResource(GameDatabase.COFFEE_SPRITES[CoffeeIndex]); }
    }

    public float GetVolume(int slot)
    {
        return s_volumes[slot];
    }

    public void SetVolume(int slot, float volume)
    {
        s_volumes[slot] = volume;
    }

    public void LoadCount()
    {
        m_count = DataManager.Instance.GetCoffeeCount(CoffeeIndex);
    }

    public void AddCount(int count)
    {
        m_count += count;
        DataManager.Instance.SetCoffeeCount(CoffeeIndex, m_count);
    }

    public void SubCount()
    {
        --m_count;
        DataManager.Instance.SetCoffeeCount(CoffeeIndex, m_count);
    }
}
