/*
 * Single entry point that owns one helper object per Facebook feature and forwards each public
 * call to it. Every helper result reaches one FBDelegate, tagged with an FBCallbackType.
 * _Initialize sets the static Instance and builds the init, score, publish and sender helpers;
 * _HasInitialized checks the instance and those four helpers. A Call method whose helper is null
 * reports FAIL with the uninitialized-manager message under its own callback type. The list
 * accessors read the helpers' stored lists, which fill only as the matching Get call's responses
 * arrive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using PRIRORA.GarriNo.Init;
using PRIRORA.GarriNo.Score;
using PRIRORA.GarriNo.Publish;
using PRIRORA.GarriNo.Invite;
using PRIRORA.GarriNo.Notify;
using PRIRORA.GarriNo.Send;

public class FacebookManager : Manager
{
  // Permission
  private const string LOGIN_PERMISSION = "publish_actions, user_friends, email, public_profile";

  // Delegate
  public delegate void FBDelegate( FBCallbackType type, FBCallbackState state, string message );
  /// <summary>
  /// The single listener for all feature results; setting it replaces any earlier one, and while it
  /// is null every result is dropped.
  /// </summary>
  private FBDelegate m_fbDelegate;

  // Manager Class
  private FBInitializer m_fbInit;
  private FBScorer m_fbScore;
  private FBPublisher m_fbPublish;
  private FBInviter m_fbInvite;
  private FBNotifier m_fbNotif;
  private FBSender m_fbSender;


  /*
   *  {MAIN} Manager
   */

  // INSTANCE
  private static FacebookManager s_instance = null;
  public static FacebookManager Instance
  {
    // Null until _Initialize has run on an instance; a later initialized instance replaces it.
    get { return s_instance; }
  }

  // INITIALIZE
  protected override void _Initialize( params object[] param )
  {
    s_instance = this;

    _InitializeFBInit();
    _InitializeFBScore();
    _InitializeFBPublish();
    _InitializeFBSender();

    // Base initialization runs only after all four helpers have been built.
    base._Initialize( param );
  }

  protected override bool _HasInitialized()
  {
    if ( s_instance == null ) { return false; }
    if ( m_fbInit == null ) { return false; }
    if ( m_fbScore == null ) { return false; }
    if ( m_fbPublish == null ) { return false; }
    if ( m_fbSender == null ) { return false; }

    return true;
  }

  // DELEGATE
  public void SetFBDelegate( FBDelegate fbDelegate ) {
    m_fbDelegate = fbDelegate;
  }



  /*
   *  FB INIT
   */

  // FB INITIALIZE
  private void _InitializeFBInit() {
    m_fbInit = new FBInitializer();
    if( m_fbInit != null ) {
      // The login and logout delegates are attached after CallFBInit. Their results go through
      // _OnLogin and _OnLogout to the shared delegate.
      m_fbInit.CallFBInit();
      m_fbInit.SetLoginDelegate( _OnLogin );
      m_fbInit.SetLogoutDelegate( _OnLogout );
    }
  }

  // LOGIN
  public void CallFBLogin( string permissions = LOGIN_PERMISSION, bool forceLogin = false ) {
    if( m_fbInit != null ) {
      m_fbInit.CallFBLogin( permissions, forceLogin );
    }  else {
      // Before _Initialize has run the initializer is null, so the caller gets a LOGIN FAIL
      // instead of a login attempt.
      _OnLogin( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  // LOGIN CALLBACK
  private void _OnLogin( FBCallbackState state, string message ) {
    // Each result handler in this class forwards with its own FBCallbackType, or does nothing when
    // no delegate is set.
    if( m_fbDelegate != null ) {
      m_fbDelegate( FBCallbackType.LOGIN,
          state,
          message
      );
    }
  }

  // LOGOUT
  public void CallFBLogout() {
    if( m_fbInit != null ) {
      m_fbInit.CallFBLogout();
    } else {
      _OnLogout( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  // LOGOUT CALLBACK
  private void _OnLogout( FBCallbackState state, string message ) {
    if( m_fbDelegate != null ) {
      m_fbDelegate( FBCallbackType.LOGOUT,
          state,
          message
      );
    }
  }



  // FB SCORE

  private void _InitializeFBScore() {
    m_fbScore = new FBScorer();
    if( m_fbScore != null ) {
      m_fbScore.SetFriendScoreDelegate( _OnFriendScore );
      m_fbScore.SetPostScoreDelegate( _OnPostScore );
    }
  }

  // FRIEND SCORE LIST
  /* friend score list */
	public List<FBFriend> FriendScoreList( int startIndex = 0, int endIndex = Int32.MaxValue, bool ignorePlayer = false ) {
    if( m_fbScore != null ) {
      List<FBFriend> originList = m_fbScore.FriendList;
      
      // Returns a new list of stored entries from startIndex to endIndex inclusive, cut off at the
      // end of the list. It returns null when the scorer or its list is missing, startIndex is
      // negative or endIndex is below startIndex. With ignorePlayer, the current user's entry is
      // skipped and the range grows by one to keep its length. E.g. 10 entries, range 0..4 and the
      // player at index 2 gives indices 0, 1, 3, 4 and 5.
      if( originList != null && startIndex >= 0 && endIndex >= startIndex ) {
        List<FBFriend> resultList = new List<FBFriend>();
        
        if( resultList != null ) {

          for( int i = startIndex; i <= endIndex; i++ ) {
            if( i < originList.Count ) {
              if( ignorePlayer && originList[i].ID == FB.UserId ) {
                // Not widened at Int32.MaxValue, where incrementing would wrap to a negative
                // value; the loop then ends through the break at the list end.
                if( endIndex < Int32.MaxValue ) {
                  endIndex++;  // compensate for the skipped player entry
                }
              } else {
                resultList.Add( originList[i] );
              }
            } else {
              // A start past the end of the list gives an empty list here, not null.
              break;
            }
          }          

          return resultList;
        }
      }
    }

    return null;
  }

  /* Friend Score Count */
  public int FriendScoreCount {
    get {
      if( m_fbScore != null  &&
          m_fbScore.FriendList != null ) {

        // Counts rows from every page received so far, including the player's own entry when
        // present.
        return m_fbScore.FriendList.Count;
      }

      return 0;
    }
  }

  // GET FRIEND SCORE
  public void CallFBGetFriendScore() {
    if( m_fbScore != null ) {
      // The scorer resets its list at once and fills it as pages arrive; FriendScoreList is
      // complete once FRIEND_SCORE reports SUCCESS.
      m_fbScore.CallFBFriendScore();
    }  else {
      _OnFriendScore( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  // FRIEND SCORE CALLBACK
  private void _OnFriendScore( FBCallbackState state, string message ) {
    if( m_fbDelegate != null ) {
      m_fbDelegate( FBCallbackType.FRIEND_SCORE,
          state,
          message
      );
    }
  }

  // POST SCORE
  public void CallFBPostScore( int score ) {
    // Both integer overloads send the score as text, e.g. 1500 becomes "1500".
    _CallFBPostScore( score.ToString() );
  }

  public void CallFBPostScore( long score ) {
    _CallFBPostScore( score.ToString() );
  }

  private void _CallFBPostScore( string score ) {
    if( m_fbScore != null ) {
      m_fbScore.CallFBPostScore( score );
    }  else {
      _OnPostScore( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  // POST SCORE CALLBACK
  private void _OnPostScore( FBCallbackState state, string message ) {
    if( m_fbDelegate != null ) {
      m_fbDelegate( FBCallbackType.POST_SCORE,
          state,
          message
      );
    }
  }



  // FB PUBLISH POST

  private void _InitializeFBPublish() {
    m_fbPublish = new FBPublisher();
    if( m_fbPublish != null ) {
      m_fbPublish.SetPublishPostDelegate( _OnPublishPost );    
    }
  }

  // PUBLISH POST
  public void CallFBPublishPost( string score ) {
    if( m_fbPublish != null ) {
      // Wraps the score text into a post through FBData.CreateHighScorePost; the FBPost overload
      // sends a prepared post unchanged.
      m_fbPublish.CallFBPublishPost( FBData.CreateHighScorePost( score, string.Empty ) );
    }  else {
      _OnPublishPost( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  public void CallFBPublishPost( FBPost post ) {
    if( m_fbPublish != null ) {
      m_fbPublish.CallFBPublishPost( post );
    }  else {
      _OnPublishPost( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  // PUBLISH POST WITH SCREENSHOT
  public void CallFBPublishWithScreenshot( Texture2D screenShot ) {
    // Only this overload clears GameParam.WillReset, and it does so even when the publisher is
    // missing; the byte-array overload leaves it as it is.
    GameParam.WillReset = false;
    if( m_fbPublish != null ) {
      m_fbPublish.CallFBPublishWithScreenshot( screenShot );
    } else {
      _OnPublishPost( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  // PUBLISH POST WITH BYTE IMAGE
  public void CallFBPublishWithScreenshot( byte[] screenShot ) {
    if( m_fbPublish != null ) {
      m_fbPublish.CallFBPublishWithScreenshot( screenShot );
    } else {
      _OnPublishPost( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  // PUBLISH POST CALLBACK
  private void _OnPublishPost( FBCallbackState state, string message ) {
    if( m_fbDelegate != null ) {
      m_fbDelegate( FBCallbackType.PUBLISH_POST,
          state,
          message
      );
    }
  }


  /*
   *  FB INVITE
   */

  // FB INVITE
  private void _InitializeFBInvite() {
    m_fbInvite = new FBInviter();
    if( m_fbInvite != null ) {
      // Both invite results are routed to handlers that tag them SEND_INVITE or INVITABLE_FRIENDS.
      m_fbInvite.SetSendInviteDelegate( _OnSendInvite );
      m_fbInvite.SetInvitableFriendDelegate( _OnGetInvitableFriends );
    }
  }

  // INVITABLE FRIEND LIST
	public List<FBFriend> InvitableFriendList( int startIndex = 0, int endIndex = int.MaxValue ) {

    if( m_fbInvite != null ) {
      List<FBFriend> originList = m_fbInvite.FriendList;
      
      // Same inclusive range, cut off at the list end, as FriendScoreList, without player
      // filtering. E.g. 3 entries and range 1..10 gives indices 1 and 2.
      if( originList != null && startIndex >= 0 && endIndex >= startIndex ) {
        List<FBFriend> resultList = new List<FBFriend>();
        
        if( resultList != null ) {
          for( int i = startIndex; i <= endIndex; i++ ) {
            if( i < originList.Count ) {
              resultList.Add( originList[i] );
            } else {
              break;
            }
          }          

          return resultList;
        }
      }
    }

    return null;
  }

  /* Invitable Friend Count */
  public int InvitableFriendCount {
    get {
      if( m_fbInvite != null  &&
          m_fbInvite.FriendList != null ) {

        return m_fbInvite.FriendList.Count;
      }

      return 0;
    }
  }

  // SEND INVITE
  public void CallFBSendInvite( List<FBFriend> friendList,string title="", string message="" ) {
    if( m_fbInvite != null ) {
      // Title and message are passed as they stand, empty strings by default.
      m_fbInvite.CallFBSendInvite( friendList, title, message );
    }  else {
      _OnSendInvite( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  // SEND INVITE CALLBACK
  private void _OnSendInvite( FBCallbackState state, string message ) {
    if( m_fbDelegate != null ) {
      m_fbDelegate( FBCallbackType.SEND_INVITE,
          state,
          message
      );
    }
  }

  // GET INVITABLE FRIENDS
  public void CallFBGetInvitableFriends() {
    if( m_fbInvite != null ) {
      // InvitableFriendList and InvitableFriendCount read the inviter's list that this call fills.
      m_fbInvite.CallFBInvitableFriends();
    }  else {
      _OnGetInvitableFriends( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  // INVITABLE FRIENDS CALLBACK
  private void _OnGetInvitableFriends( FBCallbackState state, string message ) {
    if( m_fbDelegate != null ) {
      m_fbDelegate( FBCallbackType.INVITABLE_FRIENDS,
          state,
          message
      );
    }
  }



  // FB NOTIFICATIONS

  private void _InitializeFBNotif() {
    m_fbNotif = new FBNotifier();
    if( m_fbNotif != null ) {
      // Read-all and delete results are tagged READ_ALL_REQUESTS and DELETE_REQUEST.
      m_fbNotif.SetReadAllRequestsDelegate( _OnReadAllRequests );
      m_fbNotif.SetDeleteRequestDelegate( _OnDeleteRequest );
    }
  }

  // PENDING REQUESTS
  public List<FBRequest> PendingRequests {
    get {
      if( m_fbNotif != null ) {
        // Returns the notifier's own list; null when there is no notifier.
        return m_fbNotif.RequestList;
      }
      return null;
    }
  }

  // PENDING INVITES
  public List<FBRequest> PendingInvites {
    get {
      if( m_fbNotif != null ) {
        return m_fbNotif.InviteList;
      }
      return null;
    }
  }

  // READ ALL REQUESTS
  public void CallFBReadAllRequests() {
    if( m_fbNotif != null ) {
      m_fbNotif.CallFBReadAllRequests();
    }  else {
      _OnReadAllRequests( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  // READ ALL REQUESTS CALLBACK
  private void _OnReadAllRequests( FBCallbackState state, string message ) {
    if( m_fbDelegate != null ) {
      m_fbDelegate( FBCallbackType.READ_ALL_REQUESTS,
          state,
          message
      );
    }
  }

  // DELETE REQUEST
  public void CallFBDeleteRequest( string requestID ) {
    if( m_fbNotif != null ) {
      // This overload and the FBRequest one both report under DELETE_REQUEST.
      m_fbNotif.CallFBDeleteRequest( requestID );
    }  else {
      _OnDeleteRequest( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  public void CallFBDeleteRequest( FBRequest request ) {
    if( m_fbNotif != null ) {
      m_fbNotif.CallFBDeleteRequest( request );
    }  else {
      _OnDeleteRequest( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  // DELETE REQUEST CALLBACK
  private void _OnDeleteRequest( FBCallbackState state, string message ) {
    if( m_fbDelegate != null ) {
      m_fbDelegate( FBCallbackType.DELETE_REQUEST,
          state,
          message
      );
    }
  }


  /*
   *     FB SEND GIFT
   */

  private void _InitializeFBSender() {
    m_fbSender = new FBSender();
    if( m_fbSender != null ) {
      // Gift results are tagged SEND_GIFT; IsSendSuccess can then check the message text.
      m_fbSender.SetSendGiftDelegate( _OnSendGift );
    }
  }

  // SEND GIFT
  public void CallFBSendGift( List<FBFriend> friendList, FBGift gift ) {
    if( m_fbSender != null ) {
      // A FAIL from the sender, for example an empty recipient list, arrives through the delegate,
      // not as a return value.
      m_fbSender.CallFBSendGift( friendList, gift );
    }  else {
      _OnSendGift( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  public void CallFBSendGift( List<string> idList, FBGift gift ) {
    if( m_fbSender != null ) {
      m_fbSender.CallFBSendGift( idList, gift );
    }  else {
      _OnSendGift( FBCallbackState.FAIL, FBData.CALLBACK_UNINITIALIZED_MANAGER );
    }
  }

  // SEND GIFT CALLBACK
  private void _OnSendGift( FBCallbackState state, string message ) {
    if( m_fbDelegate != null ) {
      m_fbDelegate( FBCallbackType.SEND_GIFT,
          state,
          message
      );
    }
  }

  /// <summary>
  /// Reads a send result's JSON text: true only when it parses to an object with neither an "error"
  /// nor a "cancelled" key. E.g. {"request":"1","to":["2"]} gives true, {"cancelled":true} gives
  /// false, and text that is not a JSON object gives false.
  /// </summary>
  public static bool IsSendSuccess( string jsonMessage ) {
    bool isSuccess = false;

    Dictionary<string, object> dict = Facebook.MiniJSON.Json.Deserialize( jsonMessage ) as Dictionary<string, object>;
    if( dict != null ) {
      object errorObj = null;
      // Only the presence of the key is tested, so even "cancelled":false counts as no success.
      if( dict.TryGetValue( "error", out errorObj ) ) {
        // has error, will pass false
      } else if( dict.TryGetValue( "cancelled", out errorObj ) ) {
        // has cancelled, will pass false
      } else {
        isSuccess = true;  // pass true if tere is no error or cancelled
      }
    }

    return isSuccess;
  }
}
