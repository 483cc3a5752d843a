/*
 * One changed key with its value type and value before and after.
 */
using UnityEngine;

public struct JCloudKeyValueChange
{
	public string Key;
	
	public JCloudDataValueType OldValueType;
	
	public object OldValue;
	
	public JCloudDataValueType NewValueType;
	
	public object NewValue;
};
