/// <summary>
/// Pairs a cloud document path with the kind of change reported for it.
/// </summary>
public struct JCloudDocumentExternalChange
{
	public string path;
	public JCloudDocumentChangeType change;
}
