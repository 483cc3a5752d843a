/*
 * Reads the user's app requests from the Graph API, sorts them into gifts and invites, and deletes
 * single requests by ID. RequestList holds requests whose own "data" field is non-empty text, and
 * InviteList holds the rest. Both lists keep their instances and are only cleared, refilled or
 * pruned. Each action reports once through its own (state, message) delegate: synchronously with
 * FAIL when the SDK is uninitialized or logged out, otherwise from the SDK callback.
 */
using System.Collections.Generic;

namespace PRIRORA.GarriNo.Notify
{
	public class FBNotifier
	{
		public delegate void FBNotifyDelegate( FBCallbackState state, string message );

    private const string GRAPH_ENDPOINT_APP_REQUESTS = "/me/apprequests";

    private FBNotifyDelegate m_readAllRequestsCallback;
    private FBNotifyDelegate m_deleteRequestCallback;

    public FBNotifier() {

    }

    /* Request Lists: gifts carry data, invites do not */
    private List<FBRequest> m_requestList = new List<FBRequest>();
    public List<FBRequest> RequestList { get { return m_requestList; } }

    private List<FBRequest> m_inviteList = new List<FBRequest>();
    public List<FBRequest> InviteList { get { return m_inviteList; } }



    // READ ALL REQUESTS CALLBACK

    public void SetReadAllRequestsDelegate( FBNotifyDelegate fbDelegate ) {
      m_readAllRequestsCallback = fbDelegate;
    }

    public void CallFBReadAllRequests() {
      // Both lists are emptied first, so after a failed read they stay empty until the next
      // successful one.
      m_requestList.Clear();
      m_inviteList.Clear();

      if ( FB.IsInitialized ) {
        if ( FB.IsLoggedIn ) {
          FB.API( GRAPH_ENDPOINT_APP_REQUESTS,
            Facebook.HttpMethod.GET,
            _ReadAllRequestsCallback );
        } else {
          _OnReadAllRequests( FBCallbackState.FAIL, "User not Logged In" );
        }
      } else {
        _OnReadAllRequests( FBCallbackState.FAIL, "Facebook is Uninitialized" );
      }
    }

    // READ ALL REQUESTS CALLBACK
    private void _ReadAllRequestsCallback( FBResult result )
    {
      if ( !string.IsNullOrEmpty( result.Error ) ) {
        _OnReadAllRequests( FBCallbackState.ERROR, result.Error );
      } else {
        var dict = Facebook.MiniJSON.Json.Deserialize( result.Text ) as Dictionary<string, object>;

        object dataListObj = null;
        if ( dict != null && dict.TryGetValue( "data", out dataListObj ) ) {
          foreach ( object dataObj in (List<object>)dataListObj ) {
            Dictionary<string, object> data = dataObj as Dictionary<string, object>;
            FBRequest newRequest = new FBRequest();
            // Only the request ID is kept; the gift data itself is not stored.
            newRequest.ID = data["id"] as string;

            object giftObj = null;
            // A request counts as a gift only when its data is a non-empty string; a missing,
            // empty or non-string value makes it an invite.
            if ( data.TryGetValue( "data", out giftObj ) && !string.IsNullOrEmpty( giftObj as string ) ) {
              m_requestList.Add( newRequest );
            } else {
              m_inviteList.Add( newRequest );
            }
          }

          _OnReadAllRequests( FBCallbackState.SUCCESS, result.Text );
        } else {
          _OnReadAllRequests( FBCallbackState.FAIL, string.Empty );
        }
      }
    }

    private void _OnReadAllRequests( FBCallbackState state, string message ) {
      if ( m_readAllRequestsCallback != null ) {
        m_readAllRequestsCallback( state, message );
      }
    }



    // DELETE REQUEST CALLBACK

    public void SetDeleteRequestDelegate( FBNotifyDelegate fbDelegate ) {
      m_deleteRequestCallback = fbDelegate;
    }

    public void CallFBDeleteRequest( FBRequest request ) {
      // Forwards the request's ID to the string overload.
      CallFBDeleteRequest( request.ID );
    }

    public void CallFBDeleteRequest( string requestID ) {
      if ( FB.IsInitialized ) {
        if ( FB.IsLoggedIn ) {
          // The request ID is itself the Graph path. The anonymous delegate carries the ID on to
          // the callback so the matching entry can be removed.
          FB.API( requestID,
            Facebook.HttpMethod.DELETE,
            delegate( FBResult result ) { _DeleteRequestCallback( requestID, result ); } );
        } else {
          _OnDeleteRequest( FBCallbackState.FAIL, "User not Logged In" );
        }
      } else {
        _OnDeleteRequest( FBCallbackState.FAIL, "Facebook is Uninitialized" );
      }
    }

    // DELETE REQUEST CALLBACK
    private void _DeleteRequestCallback( string requestID, FBResult result )
    {
      if ( !string.IsNullOrEmpty( result.Error ) ) {
        _OnDeleteRequest( FBCallbackState.ERROR, result.Error );
      } else {
        // Removed from both lists, so the caller need not know which one holds the ID. On error
        // both lists are left as they were.
        m_requestList.RemoveAll( request => request.ID == requestID );
        m_inviteList.RemoveAll( request => request.ID == requestID );

        _OnDeleteRequest( FBCallbackState.SUCCESS, result.Text );
      }
    }

    private void _OnDeleteRequest( FBCallbackState state, string message ) {
      if ( m_deleteRequestCallback != null ) {
        m_deleteRequestCallback( state, message );
      }
    }
}
}
