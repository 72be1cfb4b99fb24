/*
 * Shows a Facebook Audience Network banner of height 50. init loads it only while no AdView
 * exists. LoadInterstitial builds an AdView, registers it with this GameObject, and wires the load
 * and fail callbacks straight to the base events with no queueing. ShowInterstitial places the
 * banner at the bottom edge once it has loaded.
 */
using UnityEngine;
using AudienceNetwork;
using AudienceNetwork.Utility;
using Quariro.Unity.Ads.AdsProvider;

namespace Quariro.Unity.Ads.AdsProvider.Banner{
	public class FacebookBannerAdsProvider :  AdsProviderBase {
		public string PlacementId = "YOUR_FACEBOOK_BANNER_PLACEMENT_ID";
		
		private AdView interstitialAd;
		/// <summary>
		/// isLoaded is set only by the load callback and is never cleared here, so it stays true
		/// after the first successful load.
		/// </summary>
		private bool isLoaded = false;
		
		public override string provider {
			get {
				return "Facebook";
			}
		}
		
		public override void init ()
		{
			if (interstitialAd == null) {
				LoadInterstitial ();
			}
		}
		
		public override bool isReady {
			get {
				return isLoaded;
			}
		}
		
		public override bool isEnable ()
		{
			return true;
		}

		public override void ShowAds ()
		{
			ShowInterstitial ();
		}
		
		public void LoadInterstitial(){
			if (!isEnable ()) {
				return;
			}
			
			Debug.Log("Loading banner ad...");
			
			// A new AdView is created on every call to this method.
			interstitialAd = new AdView(PlacementId, AdSize.BANNER_HEIGHT_50);
			interstitialAd.Register(this.gameObject); // Optional but recommended for ad performance.
			
			// Frequently called. 
			interstitialAd.AdViewDidLoad = delegate () 
			{
				Debug.Log("Banner ad loaded.");
				isLoaded = true;
				OnAdsReady();
			};			
			// Frequently called.
			interstitialAd.AdViewDidFailWithError = delegate (string error) {
				Debug.Log("Banner ad failed to load with error: " + error);
				OnAdsLoadFailed();
			};
			// Very infrequently called.
			interstitialAd.AdViewWillLogImpression = delegate () {
				Debug.Log("Banner ad logged impression.");
			};
			// Very infrequently called.
			interstitialAd.AdViewDidClick = delegate () {
				Debug.Log("Banner ad clicked.");
			};
			
			interstitialAd.LoadAd();
		}
		
		public void ShowInterstitial(){
			if (isLoaded) {
				Debug.Log ("Facebook ShowInterstitial");
				// The y position is the screen height minus the banner height, so with a height of
				// 800 the banner sits at 750 and touches the bottom.
				interstitialAd.Show (AdUtility.height() - 50d);
			} else {
				Debug.Log ("Facebook ShowInterstitial Not Ready");
			}
		}
		
		public override void OnDestroy() 
		{
			base.OnDestroy();
			if (interstitialAd != null) {
				// The view is disposed but the field keeps its value.
				interstitialAd.Dispose();
			}
			Debug.Log ("InterstitialAdTest was destroyed!");
		}
		
		public override AdsHelper.AdsType type {
			get {
				return AdsHelper.AdsType.Banner;
			} 
		}
	}
}
