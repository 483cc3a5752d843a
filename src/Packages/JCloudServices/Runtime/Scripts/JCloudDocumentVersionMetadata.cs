/*
 * Metadata for one stored document version, plus a hash and list covering all versions.
 */
using System;

public struct JCloudDocumentVersionMetadata
{
	public byte[] uniqueIdentifier;
	public DateTime modificationDate;
	public bool isCurrent;
}

public struct JCloudDocumentVersions
{
	public string versionsHash;
	public JCloudDocumentVersionMetadata[] versionsMetadata;
}
