/*
 * Wraps the Heyzap ad SDK behind one manager. _Initialize publishes Instance, registers display
 * listeners for interstitial and incentivized ads, and starts the SDK with automatic fetching off.
 * It then fetches one rewarded video. The listeners set m_finishedVideoAd and refocus
 * AdPopUpScene, and callers read FinishedVideoAd and then call ResetVideoAdStatus after granting
 * the reward. Each SDK call is wrapped in a try/catch that logs the exception and carries on, and
 * the availability checks return false if the SDK throws.
 */
using UnityEngine;
using PRIRORA;
using PRIRORA.Console;
using PRIRORA.Debugger;
using PRIRORA.Ads;
using System; 

namespace PRIRORA.Ads
{
	public class AdManager : Manager 
	{
		
		/// <summary>
		/// Assigned in _Initialize; _HasInitialized only tests that it is non-null.
		/// </summary>
		public static AdManager Instance { get; set; }
		
		private const string PUBLISHER_ID = "YOUR_HEYZAP_PUBLISHER_ID";

		// Checks if the player finished watching an ad
		// Tracks Rewarded videos
		private bool m_finishedVideoAd = false;
		
		#region implemented abstract members of Manager
		public AdManager ()
		{
			
		}
		
		protected override void _Initialize (params object[] param)
		{
			Instance = this;
			_InitializeMediation();
		}
		
		protected override bool _HasInitialized ()
		{
			// Because Instance is static, this is true once any AdManager has run _Initialize.
			return (Instance != null);
		}
		
		#endregion
		
		// Returns true if the player watched the ad
		public bool FinishedVideoAd 
		{
			get 
			{
				return m_finishedVideoAd;
			}
		}

		// Called after awarding rewards for watching an ad
		public void ResetVideoAdStatus()
		{
			// Clearing the flag after a reward lets the next completed ad be told apart from the
			// one already rewarded.
			m_finishedVideoAd = false;
		}
		
		public void ShowMediationTestSuite() 
		{
			try
			{
				Heyzap.HeyzapAds.ShowMediationTestSuite();
			}
			catch(Exception e)
			{
				Debug.LogError(e);
			}
		}
		
		private void _InitializeMediation()
		{
			try
			{
				// initialize interstitial display listener and pass it to the Heyzap method
				Heyzap.HZInterstitialAd.AdDisplayListener listener = delegate (string adState, string adTag) 
				{
					// Each state is tested by its own if; only "hide" has an effect in this
					// listener.
					if(adState.Equals("show")) 
					{
						// do nothing
					}
					if(adState.Equals("hide")) 
					{
						// Closing an interstitial also sets this flag, so FinishedVideoAd turns
						// true after an interstitial, not only after a rewarded video.
						m_finishedVideoAd = true;
						// AdPopUpScene.Instance must be non-null when the SDK fires this callback.
						AdPopUpScene.Instance.OnFocusScene();
					}
					if(adState.Equals("click")) 
					{
						// do nothing
					}
					if(adState.Equals("failed")) 
					{
						// do nothing
					}
					if(adState.Equals("available")) 
					{
						// do nothing
					}
					if(adState.Equals("fetch_failed")) 
					{
						// do nothing
					}
					if(adState.Equals("audio_starting"))
					{
						// do nothing
					}
					if(adState.Equals("audio_finished")) 
					{
						// do nothing
					}
				};
				Heyzap.HZInterstitialAd.SetDisplayListener(listener);
				
				// initialize rewarded video listener and pass it to the Heyzap method
				Heyzap.HZIncentivizedAd.AdDisplayListener listener2 = delegate (string adState, string adTag) 
				{
					if(adState.Equals("show")) 
					{
						// do nothing
					} 
					if(adState.Equals("hide")) 
					{
						// do nothing
					}
					if(adState.Equals("click")) 
					{
						// do nothing
					}
					if(adState.Equals("failed")) 
					{
						// do nothing
					}
					if(adState.Equals("available")) 
					{
						// do nothing
					}
					if(adState.Equals("fetch_failed")) 
					{
						// do nothing
					}
					if(adState.Equals("audio_starting")) 
					{
						// do nothing
					}
					if(adState.Equals("audio_finished")) 
					{
						// do nothing
					}
					if(adState.Equals("incentivized_result_complete")) 
					{
						// Only a completed rewarded video sets the flag;
						// "incentivized_result_incomplete" leaves it unchanged.
						m_finishedVideoAd = true;
						AdPopUpScene.Instance.OnFocusScene();
					}
					if(adState.Equals("incentivized_result_incomplete")) 
					{
						// do nothing
					}
					};
				Heyzap.HZIncentivizedAd.SetDisplayListener(listener2);

				// initialize the Heyzap SDK with automatic fetching disabled
				Heyzap.HeyzapAds.Start(PUBLISHER_ID, Heyzap.HeyzapAds.FLAG_DISABLE_AUTOMATIC_FETCHING);
				
				// Only a rewarded video is prefetched at startup; interstitials need
				// FetchInterstitialAd first.
				Heyzap.HZIncentivizedAd.Fetch();
			}
			catch(Exception e)
			{
				Debug.LogError(e);
			}
		}
		
		public void ShowBannerTop()
		{
			try
			{
				// The options object sets only Position, so every other banner setting keeps the
				// SDK default.
				Heyzap.HZBannerAd.ShowWithOptions(new Heyzap.HZBannerShowOptions()
				                                  {
					Position = Heyzap.HZBannerShowOptions.POSITION_TOP
				});
			}
			catch(Exception e)
			{
				Debug.LogError(e);
			}
		}
		
		public void ShowBannerBottom()
		{
			try
			{
				Heyzap.HZBannerAd.ShowWithOptions(new Heyzap.HZBannerShowOptions()
				                                  {
					Position = Heyzap.HZBannerShowOptions.POSITION_BOTTOM
				});
			}
			catch(Exception e)
			{
				Debug.LogError(e);
			}
		}
		
		public void HideBanner()
		{
			try
			{
				Heyzap.HZBannerAd.Hide();
			}
			catch(Exception e)
			{
				Debug.LogError(e);
			}
		}
		
		// Rewarded video ad
		public void PlayRewardedVideo()
		{   
			try
			{
				Heyzap.HZIncentivizedAd.Show();
			}
			catch(Exception e)
			{
				Debug.LogError(e);
			}
		}
		
		public void FetchRewardedVideo()
		{
			try
			{
				Heyzap.HZIncentivizedAd.Fetch();
			}
			catch(Exception e)
			{
				Debug.LogError(e);
			}
		}
		
		public bool IsRewardedVideoAvailable()
		{
			// Starts false, so an exception from the SDK reports the video as unavailable.
			bool result = false;
			try
			{
				result = Heyzap.HZIncentivizedAd.IsAvailable();
			}
			catch(Exception e)
			{
				Debug.LogError(e);
			}
			return result;
		}
		
		// Interstitial Ad
		public void ShowInterstitialAd()
		{
			try
			{
				Heyzap.HZInterstitialAd.Show();
			}
			catch(Exception e)
			{
				// The interstitial methods log with Debug.Log, not Debug.LogError, so their
				// failures show at normal log severity.
				Debug.Log(e);
			}
		}
		
		public void FetchInterstitialAd()
		{  
			try
			{
				Heyzap.HZInterstitialAd.Fetch();
			}
			catch(Exception e)
			{
				Debug.Log(e);
			}
		}
		
		public bool IsInterstitialAdAvailable()
		{
			bool result = false;
			try
			{
				result = Heyzap.HZInterstitialAd.IsAvailable();
			}
			catch(Exception e)
			{
				Debug.Log(e);
			}
			return result;
		}
		
	}
}
