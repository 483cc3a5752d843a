// Stands in for the Heyzap ads SDK (HeyzapAds, HZInterstitialAd, HZIncentivizedAd, HZBannerAd, HZBannerShowOptions):
// nothing is downloaded; a fetched ad is available, and showing it tells the display listener "show", then
// "incentivized_result_complete" (rewarded video), then "hide". Showing with no ad fetched tells it "failed".
using UnityEngine;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public const int FLAG_DISABLE_AUTOMATIC_FETCHING = 1;

		public static void Start(string publisherID, int flags)
		{
			Debug.Log("Heyzap started: " + publisherID);
		}

		public static void ShowMediationTestSuite()
		{
			Debug.Log("Heyzap mediation test suite");
		}
	}

	public static class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		private static AdDisplayListener s_listener = delegate { };
		private static bool s_isAvailable = false;

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			s_listener = listener;
		}

		/// <summary>
		/// Marks the ad ready and tells the listener "available" before returning, with nothing
		/// downloaded, whereas Heyzap's fetch goes to the network and reports back later.
		/// </summary>
		public static void Fetch()
		{
			s_isAvailable = true;
			s_listener("available", "default");
		}

		public static bool IsAvailable()
		{
			return s_isAvailable;
		}

		public static void Show()
		{
			if (!s_isAvailable)
			{
				s_listener("failed", "default");
				return;
			}
			s_isAvailable = false;
			s_listener("show", "default");
			s_listener("hide", "default");
		}
	}

	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		private static AdDisplayListener s_listener = delegate { };
		private static bool s_isAvailable = false;

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			s_listener = listener;
		}

		public static void Fetch()
		{
			s_isAvailable = true;
			s_listener("available", "default");
		}

		public static bool IsAvailable()
		{
			return s_isAvailable;
		}

		public static void Show()
		{
			if (!s_isAvailable)
			{
				s_listener("failed", "default");
				return;
			}
			s_isAvailable = false;
			s_listener("show", "default");
			s_listener("incentivized_result_complete", "default");
			s_listener("hide", "default");
		}
	}

	public class HZBannerShowOptions
	{
		public const string POSITION_TOP = "top";
		public const string POSITION_BOTTOM = "bottom";

		public string Position { get; set; }
	}

	public static class HZBannerAd
	{
		public static void ShowWithOptions(HZBannerShowOptions options)
		{
			Debug.Log("Heyzap banner shown at the " + options.Position);
		}

		public static void Hide()
		{
			Debug.Log("Heyzap banner hidden");
		}
	}
}
