/*
 * Fetches the logged-in user's invitable friends from the Graph API and sends app-request invites
 * to a chosen list. Each action reports through its own (state, message) delegate. FAIL comes
 * synchronously when the SDK is uninitialized or nobody is logged in; otherwise the result arrives
 * later from the SDK callback. Friends parsed from the reply collect in a list that FriendList
 * exposes once the delegate has fired.
 */
using System.Collections.Generic;

namespace PRIRORA.GarriNo.Invite
{
	public class FBInviter
	{
		public delegate void FBInviteDelegate( FBCallbackState state, string message );

    private const string GRAPH_ENDPOINT_INVITABLE_FRIENDS = "/me/invitable_friends";

    private FBInviteDelegate m_sendInviteCallback;
    private FBInviteDelegate m_invitableFriendCallback;

    public FBInviter() {

    }



    // INVITABLE FRIENDS CALLBACK

    public void SetInvitableFriendDelegate( FBInviteDelegate fbDelegate ) {
      m_invitableFriendCallback = fbDelegate;
    }

    /* Friend List */
    private List<FBFriend> m_lastFriendList;
    /// <summary>
    /// Each call replaces this list, so a reference taken earlier keeps the old entries.
    /// </summary>
    public List<FBFriend> FriendList { get { return m_lastFriendList; } }

    // GET INVITABLE FRIENDS
    public void CallFBInvitableFriends() {
      // Replaced before the checks, so after a failed call FriendList is empty rather than showing
      // the previous result.
      m_lastFriendList = new List<FBFriend>();

      if ( FB.IsInitialized ) {
        if ( FB.IsLoggedIn ) {
          FB.API( GRAPH_ENDPOINT_INVITABLE_FRIENDS,
            Facebook.HttpMethod.GET,
            _InvitableFriendCallback );
        } else {
          _OnInvitableFriend( FBCallbackState.FAIL, "User not Logged In" );
        }
      } else {
        _OnInvitableFriend( FBCallbackState.FAIL, "Facebook is Uninitialized" );
      }
    }

    // INVITABLE FRIENDS CALLBACK
    private void _InvitableFriendCallback( FBResult result )
    {
      if ( !string.IsNullOrEmpty( result.Error ) ) {
        _OnInvitableFriend( FBCallbackState.ERROR, result.Error );
      } else {
        // A reply that is not a JSON object, or has no "data" key, is reported as FAIL with an
        // empty message.
        var dict = Facebook.MiniJSON.Json.Deserialize( result.Text ) as Dictionary<string, object>;

        object dataListObj = null;
        if ( dict != null && dict.TryGetValue( "data", out dataListObj ) ) {
          foreach ( object dataObj in (List<object>)dataListObj ) {
            Dictionary<string, object> data = dataObj as Dictionary<string, object>;
            FBFriend newFriend = new FBFriend();
            // Only id and name are read, so Score stays 0 for invitable friends.
            newFriend.ID = data["id"] as string;
            newFriend.Name = data["name"] as string;

            m_lastFriendList.Add( newFriend );
          }

          // The raw reply text is passed on; the parsed friends are read from FriendList.
          _OnInvitableFriend( FBCallbackState.SUCCESS, result.Text );
        } else {
          _OnInvitableFriend( FBCallbackState.FAIL, string.Empty );
        }
      }
    }

    private void _OnInvitableFriend( FBCallbackState state, string message ) {
      if ( m_invitableFriendCallback != null ) {
        m_invitableFriendCallback( state, message );
      }
    }



    // SEND INVITE CALLBACK

    public void SetSendInviteDelegate( FBInviteDelegate fbDelegate ) {
      m_sendInviteCallback = fbDelegate;
    }

    /* Send to Friend List */
    public void CallFBSendInvite( List<FBFriend> friendList, string title, string message ) {
      // A null or empty list is rejected before the SDK state is checked.
      if ( friendList != null && friendList.Count > 0 ) {
        if ( FB.IsInitialized ) {
          if ( FB.IsLoggedIn ) {
            FB.AppRequest( message,
              friendList.ConvertAll( friend => friend.ID ).ToArray(),
              title, _SendInviteCallback );
          } else {
            _OnSendInvite( FBCallbackState.FAIL, "User not Logged In" );
          }
        } else {
          _OnSendInvite( FBCallbackState.FAIL, "Facebook is Uninitialized" );
        }
      } else {
        _OnSendInvite( FBCallbackState.FAIL, "Empty Friend List" );
      }
    }

    // SEND INVITE CALLBACK
    private void _SendInviteCallback( FBResult result )
    {
      if ( !string.IsNullOrEmpty( result.Error ) ) {
        _OnSendInvite( FBCallbackState.ERROR, result.Error );
      } else {
        // A reply with neither an error nor text counts as FAIL.
        if ( !string.IsNullOrEmpty( result.Text ) ) {
          _OnSendInvite( FBCallbackState.SUCCESS, result.Text );
        } else {
          _OnSendInvite( FBCallbackState.FAIL, string.Empty );
        }
      }
    }

    private void _OnSendInvite( FBCallbackState state, string message ) {
      if ( m_sendInviteCallback != null ) {
        m_sendInviteCallback( state, message );
      }
    }
}
}
