using UnityEngine;

/// <summary>
/// An item of the café (GameDatabase.ItemData row) that the player buys and places in an area.
/// </summary>
public class Item
{
    public enum CurrencyType
    {
        COIN,
        GEM,
        NONE
    }

    // ItemIndex of the items that the code names
    public enum ItemTypes
    {
        SHRIVELED_BOUQUET = 55
    }

    private int m_itemIndex;
    private string m_itemName;
    private int m_itemSize;
    private int m_itemCost;
    private CurrencyType m_currency;
    private bool m_isTabled;

    public Item(int index, string name, int size, int cost, CurrencyType currency, bool isTabled)
    {
        m_itemIndex = index;
        m_itemName = name;
        m_itemSize = size;
        m_itemCost = cost;
        m_currency = currency;
        m_isTabled = isTabled;
    }

    public int ItemIndex
    {
        get { return m_itemIndex; }
    }

    public string ItemName
    {
        get { return m_itemName; }
    }

    // number of senpai that can use the item at once
    public int ItemSize
    {
        get { return m_itemSize; }
    }

    public int ItemCost
    {
        get { return m_itemCost; }
    }

    public CurrencyType Currency
    {
        get { return m_currency; }
    }

    public bool IsTabled
    {
        get { return m_isTabled; }
    }

    public virtual Sprite GetSprite
    {
        get { return ResourceLoader.GetResource(GameDatabase.ITEM_SPRITES[m_itemIndex]); }
    }

    public bool IsUnlocked
    {
        get { return DataManager.Instance.GetItemCount(m_itemIndex) > 0; }
    }

    public void UnlockItem(bool willSaveToDevice = false)
    {
        DataManager.Instance.SetItemCount(m_itemIndex, 1);
        if (willSaveToDevice)
        {
            DataManager.Instance.SaveToDevice();
        }
    }
}
