namespace PRIRORA.Ads
{
	// The kinds of ad that AdManager shows.
	public enum AdType
	{
	}
}
