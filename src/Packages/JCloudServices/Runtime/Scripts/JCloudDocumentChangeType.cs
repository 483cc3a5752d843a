/// <summary>
/// How a cloud document was affected: added, changed or removed.
/// </summary>
public enum JCloudDocumentChangeType
{
	Added,
	Changed,
	Removed
}
