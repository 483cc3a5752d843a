/// <summary>
/// Purchasable gem products; the trailing Size member equals the product count, two.
/// </summary>
public enum ProductID
{
	FewGems,
	LotsOfGems,
	Size
}
