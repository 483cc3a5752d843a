/*
 * Runs Twitter login and posting through TwitterAPI as a singleton manager. Every asynchronous
 * result goes through _OnTwitter to the one delegate set by SetTwitterCallback, and its bool
 * success becomes a TwitterCallbackState. Login needs an order: CallTwitterAuthentication stores
 * the request token and opens the authorization page. Then CallTwitterLogin sends that token with
 * the user's PIN, and the access token it gets back is kept and saved through DataManager.
 * LoadTwitterUserInfo can restore saved credentials instead. Media upload and tweets sign with the
 * stored access token.
 */
using Twitter;
using TwitterService;

public class TwitterManager : Manager
{
  // Delegate
  public delegate void TwitterDelegate( TwitterCallbackType type, TwitterCallbackState state, string message );
  /// <summary>
  /// Only one listener is held: setting a new one replaces the old, and with none set, results are
  /// dropped.
  /// </summary>
  private TwitterDelegate m_twitterDelegate;

  // Tokens
  private RequestTokenResponse m_requestToken = new RequestTokenResponse();
  private AccessTokenResponse m_accessToken = new AccessTokenResponse();


  /*
   *  {MAIN} Manager
   */

  // INSTANCE
  private static TwitterManager s_instance = null;
  /// <summary>
  /// Null until _Initialize runs; the last manager initialized replaces any earlier one.
  /// </summary>
  public static TwitterManager Instance
  {
    get { return s_instance; }
  }

  // INITIALIZE
  protected override void _Initialize( params object[] param )
  {
    s_instance = this;

    base._Initialize( param );
  }

  // DELEGATE
  public void SetTwitterCallback( TwitterDelegate twitterDelegate ) {
    m_twitterDelegate = twitterDelegate;
  }

  /// <summary>
  /// Does nothing without a delegate.
  /// </summary>
  private void _OnTwitter( TwitterCallbackType type, bool success, string message ) {
    if( m_twitterDelegate != null ) {
      m_twitterDelegate( type,
          success ? TwitterCallbackState.SUCCESS : TwitterCallbackState.FAILED,
          message
      );
    }
  }



  /*
   *  USER INFO
   */

  public string UserID { get { return m_accessToken.UserId; } }
  public string ScreenName { get { return m_accessToken.ScreenName; } }
  public string Token { get { return m_accessToken.Token; } }
  public string TokenSecret { get { return m_accessToken.TokenSecret; } }

  /// <summary>
  /// Needs a non-empty token and secret; user ID and screen name are not checked.
  /// </summary>
  public bool HasTwitterUserInfo() {
    return !string.IsNullOrEmpty( m_accessToken.Token ) && !string.IsNullOrEmpty( m_accessToken.TokenSecret );
  }

  /// <summary>
  /// Sets the in-memory access token only; it does not save to DataManager.
  /// </summary>
  public void LoadTwitterUserInfo( string userID, string screenName, string token, string tokenSecret ) {
    m_accessToken.UserId = userID;
    m_accessToken.ScreenName = screenName;
    m_accessToken.Token = token;
    m_accessToken.TokenSecret = tokenSecret;
  }



  /*
   *  LOGIN
   */

  // AUTHENTICATION: request token, then the PIN popup
  public void CallTwitterAuthentication() {
    TwitterAPI.GetRequestToken( _OnRequestToken );
  }

  /// <summary>
  /// The popup callback fires on failure too, with FAILED and the existing request token's string.
  /// </summary>
  private void _OnRequestToken( bool success, string token, string tokenSecret ) {
    if( success ) {
      m_requestToken.Token = token;
      m_requestToken.TokenSecret = tokenSecret;
      // Opens the page where the user gets the PIN that CallTwitterLogin needs.
      TwitterAPI.OpenAuthorizationPage( token );
    }
    _OnTwitter( TwitterCallbackType.SHOW_AUTH_POPUP, success, m_requestToken.ToString() );
  }

  // LOGIN USING PIN
  public void CallTwitterLogin( string pin ) {
    // Uses the request token from the last successful authentication; before one, it is a
    // default-constructed token's value.
    TwitterAPI.GetAccessToken( m_requestToken.Token, pin, _OnAccessToken );
  }

  /// <summary>
  /// On success, stores the credentials in memory and saves all four only if DataManager exists. On
  /// failure, the previous access token stays.
  /// </summary>
  private void _OnAccessToken( bool success, string token, string tokenSecret, string userID, string screenName ) {
    if( success ) {
      LoadTwitterUserInfo( userID, screenName, token, tokenSecret );
      if( DataManager.Instance != null ) {
        DataManager.Instance.Save( DataManager.DataID.TwitUserID, userID );
        DataManager.Instance.Save( DataManager.DataID.TwitScreenName, screenName );
        DataManager.Instance.Save( DataManager.DataID.TwitToken, token );
        DataManager.Instance.Save( DataManager.DataID.TwitTokenSecret, tokenSecret );
      }
    }
    _OnTwitter( TwitterCallbackType.LOGIN_USING_PIN, success, m_accessToken.ToString() );
  }



  /*
   *  POST
   */

  // UPLOAD MEDIA
  public void CallUploadMedia( byte[] media ) {
    // The API response is passed to the callback unparsed, as the message.
    TwitterAPI.UploadMedia( m_accessToken.Token, m_accessToken.TokenSecret, media, delegate( bool success, string response ) {
      _OnTwitter( TwitterCallbackType.UPLOAD_MEDIA, success, response );
    } );
  }

  // POST TWEET
  public void CallPostTweet( string status, string mediaID ) {
    // mediaID is passed through unchanged to TwitterAPI.
    TwitterAPI.PostTweet( m_accessToken.Token, m_accessToken.TokenSecret, status, mediaID, delegate( bool success, string response ) {
      _OnTwitter( TwitterCallbackType.TWEET, success, response );
    } );
  }
}
