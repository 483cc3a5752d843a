/*
 * Wraps the Facebook SDK's init, login and logout so that each action reports through one (state,
 * message) delegate. CallFBInit must have completed first, because login and logout report FAIL
 * without calling the SDK while FB.IsInitialized is false. Set the delegates before calling, since
 * _OnLogin and _OnLogout drop results when no delegate is set.
 */
using UnityEngine;

namespace PRIRORA.GarriNo.Init
{
	public class FBInitializer
	{
		public delegate void FBInitDelegate( FBCallbackState state, string message );

    private FBInitDelegate m_loginCallback;
    private FBInitDelegate m_logoutCallback;

    public FBInitializer() {

    }



    // FB INIT

    public void CallFBInit() {
      // Does nothing once the SDK is initialized, so it may be called more than once.
      if ( !FB.IsInitialized ) {
        FB.Init( _InitCallback );
      }
    }

    private void _InitCallback() {
      Debug.Log( "Facebook Initialized" );
    }



    // LOGIN CALLBACK

    public void SetLoginDelegate( FBInitDelegate fbDelegate ) {
      m_loginCallback = fbDelegate;
    }

    public void CallFBLogin( string permissions, bool forceLogin ) {
      if ( FB.IsInitialized ) {
        // An existing session is reported as success at once with the user ID, unless forceLogin
        // makes the SDK log in again.
        if ( !FB.IsLoggedIn || forceLogin ) {
          FB.Login( permissions, _LoginCallback );
        } else {
          _OnLogin( FBCallbackState.SUCCESS, FB.UserId );
        }
      } else {
        _OnLogin( FBCallbackState.FAIL, "Facebook is Uninitialized" );
      }
    }

    // LOGIN CALLBACK
    private void _LoginCallback( FBResult result ) {
      // An error text wins. Otherwise success depends on FB.IsLoggedIn, so a dialog closed without
      // error counts as cancelled. After a fresh login the message is the SDK's reply text, not
      // the user ID.
      if ( !string.IsNullOrEmpty( result.Error ) ) {
        _OnLogin( FBCallbackState.ERROR, result.Error );
      } else if ( FB.IsLoggedIn ) {
        _OnLogin( FBCallbackState.SUCCESS, result.Text );
      } else {
        _OnLogin( FBCallbackState.FAIL, "Login Cancelled" );
      }
    }

    private void _OnLogin( FBCallbackState state, string message ) {
      if ( m_loginCallback != null ) {
        m_loginCallback( state, message );
      }
    }



    // LOGOUT CALLBACK

    public void SetLogoutDelegate( FBInitDelegate fbDelegate ) {
      m_logoutCallback = fbDelegate;
    }

    public void CallFBLogout() {
      if ( FB.IsInitialized ) {
        // Success is reported right after the SDK call, without waiting for any reply.
        FB.Logout();
        _OnLogout( FBCallbackState.SUCCESS, string.Empty );
      } else {
        _OnLogout( FBCallbackState.FAIL, "Facebook is Uninitialized" );
      }
    }

    private void _OnLogout( FBCallbackState state, string message ) {
      if ( m_logoutCallback != null ) {
        m_logoutCallback( state, message );
      }
    }
}
}
