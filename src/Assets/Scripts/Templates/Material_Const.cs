/// <summary>
/// Material identifiers; Size comes last, so it equals the member count before it, here zero.
/// </summary>
public enum MaterialID
{
	Size
}
