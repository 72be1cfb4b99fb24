using UnityEngine;
using UnityEngine.Advertisements;
using Quariro.Unity.Ads.AdsProvider;

namespace Quariro.Unity.Ads.AdsProvider.Reward{
	/// <summary>
	/// Unity ads provider. (Interstitial but can show as Reward)
	/// </summary>
	public class UnityInterstitialAdsProvider : UnityAdsProviderBase{
		/// <summary>
		/// Only the type differs from UnityRewardAdsProvider, so its weight is read from
		/// AdWeight_Interstitial_Unity.
		/// </summary>
		public override AdsHelper.AdsType type {
			get {
				return AdsHelper.AdsType.Interstitial;
			}
		}
	}
}
