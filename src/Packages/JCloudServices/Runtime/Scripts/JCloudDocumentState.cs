public enum JCloudDocumentState
{
	JCloudDocumentStateClosed,					// document is not open at the moment
	JCloudDocumentStateOpening,					// opening in process
	JCloudDocumentStateNormal,					// document opened, ready to read&write
	JCloudDocumentStateInConflict,				// document content is in conflict
	JCloudDocumentStateEditingDisabled
}
