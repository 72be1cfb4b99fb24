/*
 * Loads and shows Facebook Audience Network interstitials. The load and fail callbacks update
 * isLoaded and raise the base events directly, and closing an ad raises view-completed. Each
 * successful show immediately starts loading a brand-new InterstitialAd, so isReady stays false
 * until that replacement reports it has loaded.
 */
using UnityEngine;
using AudienceNetwork;
using Quariro.Unity.Ads.AdsProvider;

namespace Quariro.Unity.Ads.AdsProvider.Intertitial{
	public class FacebookAdsProvider :  AdsProviderBase {
		public string PlacementID = "YOUR_FACEBOOK_INTERSTITIAL_PLACEMENT_ID";
		
		private InterstitialAd interstitialAd;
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
			
			Debug.Log("Loading interstitial ad...");
			isLoaded = false;
			
			// A new ad object replaces the field on every load, including the reload after each
			// show.
			interstitialAd = new InterstitialAd(PlacementID);
			interstitialAd.Register(this.gameObject); // Optional but recommended for ad performance.
			
			// Frequently called. 
			interstitialAd.InterstitialAdDidLoad = delegate () 
			{
				Debug.Log("Interstitial ad loaded.");
				isLoaded = true;
				OnAdsReady();
			};			
			// Frequently called.
			interstitialAd.InterstitialAdDidFailWithError = delegate (string error) {
				Debug.Log("Interstitial ad failed to load with error: " + error);
				OnAdsLoadFailed();
			};
			// Very infrequently called.
			interstitialAd.InterstitialAdWillLogImpression = delegate () {
				Debug.Log("Interstitial ad logged impression.");
			};
			// Very infrequently called.
			interstitialAd.InterstitialAdDidClick = delegate () {
				Debug.Log("Interstitial ad clicked.");
			};
			
			interstitialAd.InterstitialAdDidClose = delegate () {
				Debug.Log("Interstitial ad closed.");
				OnAdsViewCompleted();
			};
			
			interstitialAd.LoadAd();
		}
		
		public void ShowInterstitial(){
			if (isLoaded) {
				Debug.Log ("Facebook ShowInterstitial");
				interstitialAd.Show ();
				// The flag is cleared before reloading, so a second show cannot reuse the ad that
				// was just displayed.
				isLoaded = false;
				LoadInterstitial ();
			} else {
				Debug.Log ("Facebook ShowInterstitial Not Ready");
			}
		}
		
		public override void OnDestroy() 
		{
			base.OnDestroy();
			if (interstitialAd != null) {
				// Only the current ad object is disposed; objects replaced by earlier reloads are
				// not.
				interstitialAd.Dispose();
			}
			Debug.Log ("InterstitialAdTest was destroyed!");
		}
		
		public override AdsHelper.AdsType type {
			get {
				return AdsHelper.AdsType.Interstitial;
			} 
		}
	}
}
