/*
 * Publishes to the logged-in user's Facebook account, either a feed post with text and a link or a
 * PNG photo, and reports the outcome through one shared delegate. Both kinds go through
 * _CallFBPublish. It posts to the endpoint only when the SDK is initialized and a user is logged
 * in, and otherwise reports FAIL at once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRORA.GarriNo.Publish
{
	public class FBPublisher
	{
		public delegate void FBPublishDelegate( FBCallbackState state, string message );

    private const string GRAPH_ENDPOINT_FEED = "/me/feed";
    private const string GRAPH_ENDPOINT_PHOTOS = "/me/photos";

    private FBPublishDelegate m_publishPostCallback;

    public FBPublisher() {

    }



    // PUBLISH POST CALLBACK

    public void SetPublishPostDelegate( FBPublishDelegate fbDelegate ) {
      m_publishPostCallback = fbDelegate;
    }

    /* Feed Post */
    public void CallFBPublishPost( FBPost post ) {
      var postParam = new Dictionary<string, string>();
      postParam.Add( "message", post.Message );
      postParam.Add( "link", post.Link );

      // A feed post carries form fields and no image.
      _CallFBPublish( GRAPH_ENDPOINT_FEED, postParam, null );
    }

    /* Photo Post */
    public void CallFBPublishWithScreenshot( Texture2D screenShot ) {
      // Encoded to PNG here, which Unity allows only for a readable texture.
      CallFBPublishWithScreenshot( screenShot.EncodeToPNG() );
    }

    public void CallFBPublishWithScreenshot( byte[] screenShot ) {
      // A photo post sends the image bytes with no form fields.
      _CallFBPublish( GRAPH_ENDPOINT_PHOTOS, null, screenShot );
    }

    private void _CallFBPublish( string endpoint, Dictionary<string, string> postParam, byte[] image ) {
      if ( FB.IsInitialized ) {
        if ( FB.IsLoggedIn ) {
          FB.API( endpoint,
            Facebook.HttpMethod.POST,
            _PublishPostCallback,
            postParam,
            image );
        } else {
          _OnPublishPost( FBCallbackState.FAIL, "User not Logged In" );
        }
      } else {
        _OnPublishPost( FBCallbackState.FAIL, "Facebook is Uninitialized" );
      }
    }

    // PUBLISH POST CALLBACK
    private void _PublishPostCallback( FBResult result )
    {
      if ( !string.IsNullOrEmpty( result.Error ) ) {
        _OnPublishPost( FBCallbackState.ERROR, result.Error );
      } else {
        // Success needs non-empty reply text; an empty reply with no error counts as FAIL.
        if ( !string.IsNullOrEmpty( result.Text ) ) {
          _OnPublishPost( FBCallbackState.SUCCESS, result.Text );
        } else {
          _OnPublishPost( FBCallbackState.FAIL, string.Empty );
        }
      }
    }

    private void _OnPublishPost( FBCallbackState state, string message ) {
      if ( m_publishPostCallback != null ) {
        m_publishPostCallback( state, message );
      }
    }
}
}
