/// <summary>
/// Failure categories for cloud document operations, from plugin and argument errors to timeouts
/// and sync errors.
/// </summary>
public enum JCloudDocumentError 
{
	PluginError,
	InvalidArguments,
	DocumentNotFound,
	OverwriteError,
	NativeError,
	CloudUnavailable,
	InvalidVersionIdentifier,
	InvalidVersionsHash,
	DownloadTimeout,
	InvalidPlatform,
	SyncError,
}
