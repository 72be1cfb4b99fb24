/*
 * Reuses the Facebook interstitial loading and showing unchanged, but reports the Reward kind so
 * the manager files it under rewards.
 */
using Quariro.BambooBattle;
using Quariro.Unity.Ads.AdsProvider;
using Quariro.Unity.Ads.AdsProvider.Intertitial;
using UnityEngine;

namespace Quariro.Unity.Ads.AdsProvider.Reward{
    public class FacebookRewardAdsProvider : FacebookAdsProvider {
        public override AdsHelper.AdsType type {
            get {
                return AdsHelper.AdsType.Reward;
            } 
        }
    }
}
