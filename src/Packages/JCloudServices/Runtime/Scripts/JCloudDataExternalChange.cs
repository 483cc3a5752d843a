/*
 * Describes a cloud key-value data change made outside the app: why it happened and which keys
 * changed.
 */
using UnityEngine;

public enum JCloudDataChangeReason
{
	JCloudDataServerChange,
	JCloudDataInitialSyncChange,
	JCloudDataQuotaViolationChange,
	JCloudDataAccountChange
};

public struct JCloudDataExternalChange
{
	public JCloudDataChangeReason Reason;
	
	public JCloudKeyValueChange[] ChangedKeyValues;
};
