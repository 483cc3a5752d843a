/// <summary>
/// Outcomes a Facebook callback can report: failure, success or error.
/// </summary>
public enum FBCallbackState
{
	FAIL,
	SUCCESS,
	ERROR,
}
