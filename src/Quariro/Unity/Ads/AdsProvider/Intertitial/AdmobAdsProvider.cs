/*
 * Loads and shows AdMob full-screen interstitials. init builds the InterstitialAd on the first
 * call, hooks its SDK events and requests the first ad. Load and fail results are queued on the
 * game's action queue before the base events fire. When an ad is closed, the next ad is requested
 * at once and then completion is raised, so one instance is kept loaded across shows.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using Quariro.Unity.Ads.AdsProvider;

namespace Quariro.Unity.Ads.AdsProvider.Intertitial{
	public class AdmobAdsProvider : AdsProviderBase {
		public string AndroidId = "YOUR_ADMOB_ANDROID_AD_UNIT_ID";
		public string iOSId = "YOUR_ADMOB_IOS_AD_UNIT_ID";

		InterstitialAd interstitial;
		bool isLoaded = false;
		
		public override string provider {
			get {
				return "AdMob";
			}
		}
		
		public override void init ()
		{
			if (interstitial == null) {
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
			MainActionQueue mainAQ = BambooBattle.Utils.GetActionQueue();
			if (!isEnable ()) {
				return;
			}
			
			// The iOS unit ID is used on iPhone players, and the Android ID is used on every other
			// platform.
			string id = Application.platform == RuntimePlatform.IPhonePlayer ? iOSId : AndroidId;
			
			if(interstitial == null)
			{
				// The ad object is created only once, so the unit ID is chosen on the first load.
				interstitial = new InterstitialAd(id);
			}
			
			// Raised when an ad is loaded into the interstitial.
			interstitial.OnAdLoaded += (object sender, System.EventArgs e) => {
				isLoaded = true;
				mainAQ.InvokeLater(() => {
					OnAdsReady();
				});
			};
			
			// Raised when an ad operation fails.
			interstitial.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs e) => {
				Debug.Log ("Interstitial ad failed to load with error: " + e);
				
				mainAQ.InvokeLater(() => {
					OnAdsLoadFailed();
				});
			};
			
			// Raised when the ad is opened.
			interstitial.OnAdOpening += (object sender, System.EventArgs e) => {
				Debug.Log ("Interstitial ad clicked.");
			};
			
			// Raised when the ad is closed.
			interstitial.OnAdClosed += (object sender, System.EventArgs e) => {
				mainAQ.InvokeLater(() => {
					// The replacement request clears isLoaded before subscribers run, so a handler
					// that checks isReady sees false until the next ad loads.
					RequestNextAd();
					OnAdsViewCompleted();
				});
			};
			
			// Create an empty ad request.
			Debug.Log("Load Admob");
			RequestNextAd();
		}

		void RequestNextAd(){
			AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
			// Clearing this flag before each request keeps isReady false while a load is in
			// flight.
			isLoaded = false;
			// Load the interstitial with the request.
			interstitial.LoadAd(request);
		}
		
		public void ShowInterstitial(){
			// This checks the SDK's own loaded state rather than isLoaded.
			if (interstitial != null && interstitial.IsLoaded()) {
				interstitial.Show ();
			} else {
				Debug.LogWarning ("Admod is not loaded!");
			}
		}
		
		public override void OnDestroy() 
		{
			// The base version clears subscribers first. Nulling the field afterwards lets a later
			// init build a fresh ad.
			base.OnDestroy();
            if (interstitial != null)
            {
                interstitial.Destroy();
			    interstitial = null;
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
