using UnityEngine;
using PRIRORA;
using PRIRORA.Console;
using PRIRORA.Debugger;

namespace PRIRORA.Ads
{
	public abstract class AdPlatformBase : Manager 
	{
		/// <summary>
		/// (EXCEPT Banner) Caches the ad and checks if it is available.
		/// </summary>
		/// <param name="type">Type.</param>
		public abstract void PrecacheAd(AdType type);
		
		/// <summary>
		/// Checks if the ad is available. (For cached ads)
		/// </summary>
		/// <param name="type">Type.</param>
		public abstract bool IsAdAvailable(AdType type);
		
		/// <summary>
		/// Shows the ad.
		/// </summary>
		/// <param name="type">Type.</param>
		public abstract void ShowAd(AdType type);
		
		// Used to check if an ad type is supported
		// e.g FB does not support Rewarded Videos
		public abstract bool IsAdSupported(AdType type);
		
		public string android_AdID { get; set; }
		public string ios_AdID { get; set; }
		
		public virtual bool IsBannerShowing { get { return false; } }
		
		public virtual void HideBannerAd() { }
	}
}
