/*
 * Sends a gift as a Send-type app request to a set of recipients and reports the outcome through
 * one settable delegate. The friend-list overload reduces its input to ids and passes them to the
 * id-list overload. That overload checks the gift and the list, then SDK initialization, then
 * login, before calling AppRequest. _SendGiftCallback maps the response to ERROR, SUCCESS or FAIL.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRORA.GarriNo.Send
{
	public class FBSender
	{
		public delegate void FBSendDelegate( FBCallbackState state, string message );

    /// <summary>
    /// When this is null, every send outcome is dropped without any report.
    /// </summary>
    private FBSendDelegate m_sendGiftCallback;

    public FBSender() {

    }



    // SEND GIFT CALLBACK

    public void SetSendGiftDelegate( FBSendDelegate fbDelegate ) {
      m_sendGiftCallback = fbDelegate;
    }

    /* Send to Friend List */
    public void CallFBSendGift( List<FBFriend> friendList, FBGift gift ) {
      // Null entries are skipped, but an entry's ID is added as it stands, even if empty. An empty
      // input list is passed on and rejected there as an empty list.
      List <string> friendIDList = new List<string>();
      if( friendList != null ) {
        for( int i =0; i < friendList.Count; i++ ) {
          FBFriend friend = friendList[i];
          
          if( friend != null ) {
            friendIDList.Add( friend.ID );
          }
        }
        
        CallFBSendGift( friendIDList, gift );
      } else {
        // Only a null list fails here; an empty one goes on to the id-list overload.
        _OnSendGiftFail( "Send Gift Failed" );
      }
    }

    /* Send to ID List */
    public void CallFBSendGift( List<string> idList, FBGift gift ) {
      // A null gift, a null list and an empty list all produce the same "Empty Friend List" FAIL
      // message.
      if ( gift != null && idList != null && idList.Count > 0 ) {

      	if ( FB.IsInitialized ) {
          if ( FB.IsLoggedIn ) {

            string[] friendArray = idList.ToArray();
            if( friendArray != null && friendArray.Length > 0 ) {
              FB.AppRequest( gift.Message, Facebook.OGActionType.Send,
                  gift.ObjectID, friendArray, gift.Data,
                  gift.Title, _SendGiftCallback );
            } else {
              _OnSendGiftFail( "Send Gift Failed" );
            }
          } else {
            _OnSendGiftFail("User not Logged In");
          }
        } else {
          _OnSendGiftFail("Facebook is Uninitialized");
        }
      } else {
        _OnSendGiftFail("Empty Friend List");
      }
    }

    // SEND GIFT CALLBACK
    private void _SendGiftCallback( FBResult result )
    {
      if ( !string.IsNullOrEmpty( result.Error ) ) {
        _OnSendGiftError( result.Error );
      } else {
        if ( !string.IsNullOrEmpty( result.Text ) ) {
          // SUCCESS only means the result carried text. FacebookManager.IsSendSuccess can then
          // tell an error or cancelled payload apart from a real send.
          _OnSendGiftSuccess( result.Text );
        } else {
          _OnSendGiftFail( string.Empty );
        }
      }
    }

    private void _OnSendGiftError( string message ) {
      if( m_sendGiftCallback != null ) {
        m_sendGiftCallback( FBCallbackState.ERROR, message );
      }
    }

    private void _OnSendGiftSuccess( string message ) {
      if( m_sendGiftCallback != null ) {
        m_sendGiftCallback( FBCallbackState.SUCCESS, message );
      }
    }

    private void _OnSendGiftFail( string message ) {
      if( m_sendGiftCallback != null ) {
        m_sendGiftCallback( FBCallbackState.FAIL, message );
      }
    }
}
}
