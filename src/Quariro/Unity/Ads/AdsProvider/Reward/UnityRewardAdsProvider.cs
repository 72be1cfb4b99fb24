/*
 * The Unity Ads provider is filed under Reward, and all its showing and result handling comes from
 * UnityAdsProviderBase.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Quariro.Unity.Ads.AdsProvider;

namespace Quariro.Unity.Ads.AdsProvider.Reward
{
    /// <summary>
    /// Unity ads provider. (Reward)
    /// </summary>
	public class UnityRewardAdsProvider : UnityAdsProviderBase {

		public override AdsHelper.AdsType type {
			get {
				return AdsHelper.AdsType.Reward;
			}
		}
	}
}
