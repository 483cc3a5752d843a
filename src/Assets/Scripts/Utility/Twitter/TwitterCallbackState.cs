/*
 * The result state TwitterManager passes to its callback, taken from the API's success flag.
 */
namespace Twitter
{
	public enum TwitterCallbackState
	{
		FAILED,
		SUCCESS,
	}
}
