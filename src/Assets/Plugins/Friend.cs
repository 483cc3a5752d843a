/*
 * Fetches the app's score list from the Facebook Graph API and posts the player's own score.
 * Outcomes are reported through two settable delegates, one for friend scores and one for score
 * posting. CallFBFriendScore clears the stored list. Each response then passes through
 * _ScoreFriendCallback into _GetFriendScore, which appends the parsed rows. While the response
 * names a next page and an after cursor, it requests that page with the same callback instead of
 * reporting. Only the last page reaches the SUCCESS delegate, so FriendList holds the rows of
 * every page by then.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace PRIRORA.GarriNo.Score
{
	public class FBScorer
	{
		/// <summary>
		/// Shared signature for both result delegates: a state plus either the response text, the
		/// error text or an empty string, depending on the path taken.
		/// </summary>
		public delegate void FBScoreDelegate( FBCallbackState state, string message );

		/// <summary>
		/// Relative Graph path for the current user's scores; CallFBPostScore sends the score to it
		/// as a form field.
		/// </summary>
		private const string GRAPH_ENDPOINT_POST_SCORE = "/me/scores";

		/// <summary>
		/// When this is null, friend-score outcomes are dropped without any report.
		/// </summary>
		private FBScoreDelegate m_scoreFriendCallback;
		private FBScoreDelegate m_postScoreCallback;

		public FBScorer()
		{

		}



		// FRIENDS SCORES CALLBACK

		public void SetFriendScoreDelegate( FBScoreDelegate fbDelegate )
		{
			m_scoreFriendCallback = fbDelegate;
		}

		/* Friend List */
		private List<FBFriend> m_lastFriendList;
		/// <summary>
		/// Returns the stored list itself, not a copy. It is null until the first CallFBFriendScore
		/// and grows in place as pages arrive.
		/// </summary>
		public List<FBFriend> FriendList { get { return m_lastFriendList; } }
		
		/// <summary>
		/// Builds the app's scores path with a page size of 512, e.g. app id "123" gives
		/// "123/scores?limit=512"; _GetNextFriendScore appends an after cursor to this.
		/// </summary>
		private static string _GetGraphEndpointScore( string appId ) {
			return appId +  "/scores?limit=512";
		}

		// GET FB SCORE
		public void CallFBFriendScore()
		{
			// The reset happens before the login checks, so a failed call leaves an empty list
			// rather than the previous results.
			m_lastFriendList = new List<FBFriend>();

			if ( FB.IsInitialized ) {
				if ( FB.IsLoggedIn ) {
					FB.API( _GetGraphEndpointScore( FB.AppId ) ,
							Facebook.HttpMethod.GET,
							_ScoreFriendCallback );
				} else {
					_OnFriendScoreFail( "User not Logged In" );
				}
			} else {
				_OnFriendScoreFail( "Facebook is Uninitialized" );
			}
		}
		
		// FRIEND SCORE CALLBACK
		private void _ScoreFriendCallback( FBResult result )
		{
			// An error string wins over any text, and a response with neither is reported as FAIL.
			if ( !string.IsNullOrEmpty( result.Error ) ) {
				_OnFriendScoreError( result.Error );
			} else {
				if ( !string.IsNullOrEmpty( result.Text ) ) {
					_OnFriendScoreSuccess( result.Text );
				} else {
					_OnFriendScoreFail( string.Empty );
				}
			}
		}
		
		private void _OnFriendScoreError( string message )
		{
			if ( m_scoreFriendCallback != null ) {
				m_scoreFriendCallback( FBCallbackState.ERROR, message );
			}
		}
		
		private void _OnFriendScoreSuccess( string message )
		{
			// A false result means another page was requested, so the delegate waits for the last
			// page. It then receives only that page's raw text; the merged rows are in FriendList.
			if (_GetFriendScore( message, ref m_lastFriendList )) {
				if ( m_scoreFriendCallback != null ) {
					m_scoreFriendCallback( FBCallbackState.SUCCESS, message );
				}
			}
		}
		
		private void _OnFriendScoreFail( string message )
		{
			if ( m_scoreFriendCallback != null ) {
				// The message argument is not forwarded here, so FAIL reaches this delegate with
				// an empty string; the post-score FAIL path passes its message through.
				m_scoreFriendCallback( FBCallbackState.FAIL, string.Empty );
			}
		}
		
		// GET SCORE
		private bool _GetFriendScore( string jsonString, ref List<FBFriend> friendList )
		{
		
			// If the text is not a JSON object, dict is null and the method returns true, so the
			// caller still reports SUCCESS with nothing added.
			var dict = Facebook.MiniJSON.Json.Deserialize( jsonString ) as Dictionary<string, object>;
				
			if( dict != null && friendList != null ) {
				object dataListObj = null;
				
				if( dict.TryGetValue( "data", out dataListObj ) ) {
					var dataList = dataListObj as List<object>;
					if( dataList != null ) {
						for( int i = 0; i < dataList.Count; i++ ) {
							// Entries that are not objects are skipped. Any object entry is added,
							// even without score or user fields, which then keep their FBFriend
							// defaults.
							Dictionary<string, object> data = dataList[ i ] as Dictionary<string, object>;
							if( data != null ) {
								FBFriend newFriend = new FBFriend();
								
								object scoreObj = null;
								if( data.TryGetValue( "score", out scoreObj ) ) {
									// Unboxing only succeeds for a boxed long, the type MiniJSON
									// uses for whole numbers.
									newFriend.Score = (long)scoreObj;
								}
								
								object userObj = null;
								if( data.TryGetValue( "user", out userObj ) ) {
									Dictionary<string, object> user = userObj as Dictionary<string, object>;
									if( user != null ) {
										object nameObj = null;
										object idObj = null;
										
										if( user.TryGetValue( "name", out nameObj ) ) {
											newFriend.Name = nameObj as string;
										}
										if( user.TryGetValue( "id", out idObj ) ) {
											newFriend.ID = idObj as string;
										}
										
										// A picture request starts only for entries with an id. It
										// runs asynchronously and reports to the friend's own
										// callback, not to this class's delegates.
										if( !String.IsNullOrEmpty( newFriend.ID ) ) {
											_GetPicture( ref newFriend );
										}
									}
								}
								
								friendList.Add( newFriend );
							}
						}
					}
				}

				// PAGINATION
				object pagingObj = null;
				// Another page is fetched only when the response has both a non-empty next link
				// and a non-empty after cursor; otherwise this page counts as the last.
				if ( dict.TryGetValue( "paging", out pagingObj ) ) {
					Dictionary<string, object> paging = pagingObj as Dictionary<string, object>;
					if ( paging != null ) {
						bool hasNext = false;
						object nextObj = null;
						if ( paging.TryGetValue( "next", out nextObj ) ) {
							string next = ( (string)nextObj );
							if ( !String.IsNullOrEmpty( next ) ) {
								hasNext = true;
							}
						}
						if ( hasNext ) {
							object cursorObj = null;
							if ( paging.TryGetValue( "cursors", out cursorObj ) ) {						
								Dictionary<string,object> cursors = cursorObj as Dictionary<string, object>;
								if ( cursors != null ) {									
									object afterObj = null;
									if ( cursors.TryGetValue( "after", out afterObj ) ) {	
										string after = ( (string)afterObj );
										if ( !String.IsNullOrEmpty( after ) ) {
											// Returning false makes _OnFriendScoreSuccess hold its
											// report. The next response re-enters
											// _ScoreFriendCallback and appends to the same list.
											_GetNextFriendScore( after );											
											return false;
										}
									}
								}
							}
						}
					}
				}
			}
			return true;
		}

    // FOR MASS DATA: nextFriendScore PAGINATION      
  private void _GetNextFriendScore( string after ) {
    if ( FB.IsInitialized ) {
      if ( FB.IsLoggedIn ) {
        // Example: cursor "abc" gives "<appId>/scores?limit=512&after=abc". The login checks are
        // repeated for each page. A failure here ends the chain with FAIL, and the rows gathered
        // so far stay in the list.
        FB.API( _GetGraphEndpointScore( FB.AppId ) + "&after=" + after,
             Facebook.HttpMethod.GET,
             _ScoreFriendCallback );
      } else {
        _OnFriendScoreFail( "User not Logged In" );
      }
    } else {
      _OnFriendScoreFail( "Facebook is Uninitialized" );
    }
  }



  // SCORE POST CALLBACK

  public void SetPostScoreDelegate( FBScoreDelegate fbDelegate ) {
    m_postScoreCallback = fbDelegate;
  }

  /* Personal Score */
  public void CallFBPostScore( string score ) {
    if ( FB.IsInitialized ) {
      if ( FB.IsLoggedIn ) {    
        // The score travels as a string form parameter; FacebookManager turns int and long scores
        // into text before calling this.
        var scoreParam = new Dictionary<string, string>();
        scoreParam.Add( "score", score );

        FB.API( GRAPH_ENDPOINT_POST_SCORE,
          Facebook.HttpMethod.POST, 
          _PostScoreCallback,
          scoreParam );
      } else {
        _OnPostScoreFail("User not Logged In");
      }
    } else {
      _OnPostScoreFail("Facebook is Uninitialized");
    }
  }


  // SCORE CALLBACK
  private void _PostScoreCallback( FBResult result )
  {
    if ( !string.IsNullOrEmpty( result.Error ) ) {
      _OnPostScoreError( result.Error );
    } else {
      if ( !string.IsNullOrEmpty( result.Text ) ) {
        _OnPostScoreSuccess( result.Text );
      } else {
        // Same error-then-text order as the friend-score path, but here FAIL passes the message
        // through.
        _OnPostScoreFail( string.Empty );
      }
    }
  }

  private void _OnPostScoreError( string message )
  {
    if ( m_postScoreCallback != null ) {
      m_postScoreCallback( FBCallbackState.ERROR, message );
    }
  }

  private void _OnPostScoreSuccess( string message )
  {
    if ( m_postScoreCallback != null ) {
      m_postScoreCallback( FBCallbackState.SUCCESS, message );
    }
  }

  private void _OnPostScoreFail( string message )
  {
    if ( m_postScoreCallback != null ) {
      m_postScoreCallback( FBCallbackState.FAIL, message );
    }
  }



  // GET PICTURE

  private static string _GetGraphEndpointPicture( string userId )
  {
    return userId + "/picture";
  }

  private void _GetPicture( ref FBFriend friend ) {
    // When the SDK is not initialized, no request is made and nothing is reported.
    if ( FB.IsInitialized ) {
      FB.API ( _GetGraphEndpointPicture( friend.ID ),
         Facebook.HttpMethod.GET,
         friend.PictureCallback );
    }
  }
}
}
