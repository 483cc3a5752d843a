/// <summary>
/// Kind of value a cloud key-value entry holds: null, int, float or string.
/// </summary>
public enum JCloudDataValueType 
{
	JCloudDataNull,
	JCloudDataInt,
	JCloudDataFloat,
	JCloudDataString
}
