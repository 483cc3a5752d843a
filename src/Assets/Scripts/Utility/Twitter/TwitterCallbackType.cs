/*
 * Tells which TwitterManager request a callback answers: auth popup, PIN login, upload or tweet.
 */
namespace Twitter
{
	public enum TwitterCallbackType
	{
		SHOW_AUTH_POPUP,
		LOGIN_USING_PIN,
		UPLOAD_MEDIA,
		TWEET,
	}
}
