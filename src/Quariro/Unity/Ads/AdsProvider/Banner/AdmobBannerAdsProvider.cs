/*
 * Shows an AdMob smart banner at the bottom of the screen. init builds the BannerView on the first
 * call only, hooks its SDK events and requests an ad. Load, fail and close results are queued on
 * the game's action queue and not raised inside the SDK callback. Closing the banner requests a
 * fresh ad before subscribers hear of completion.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using Quariro.Unity.Ads.AdsProvider;

namespace Quariro.Unity.Ads.AdsProvider.Banner{
	public class AdmobBannerAdsProvider : AdsProviderBase {
		public string AndroidId = "YOUR_ADMOB_ANDROID_AD_UNIT_ID";
		public string iOSId = "YOUR_ADMOB_IOS_AD_UNIT_ID";

		BannerView interstitial;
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
			// The iOS unit ID is used on iPhone players, and the Android ID is used on every other
			// platform.
			string id = Application.platform == RuntimePlatform.IPhonePlayer ? iOSId : AndroidId;

			// isLoaded is cleared before the enable check, so a disabled provider reports not
			// ready.
			isLoaded = false;
			if (!isEnable ()) {
				return;
			}

			if(interstitial == null)
			{
				// The view is created once and reused, so this unit ID and position are fixed for
				// the component's life.
				interstitial = new BannerView(id, AdSize.SmartBanner, AdPosition.Bottom);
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
				Debug.Log ("Banner ad failed to load with error: " + e);
				
				mainAQ.InvokeLater(() => {
					OnAdsLoadFailed();
				});
			};
			
			// Raised when the ad is opened.
			interstitial.OnAdOpening += (object sender, System.EventArgs e) => {
				Debug.Log ("Banner ad clicked.");
			};
			
			// Raised when the ad is closed.
			interstitial.OnAdClosed += (object sender, System.EventArgs e) => {
				mainAQ.InvokeLater(() => {
					// The next ad is requested before subscribers run, so the banner starts
					// reloading even if a handler throws.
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
			// Load the interstitial with the request.
			interstitial.LoadAd(request);
		}
		
		public void ShowInterstitial(){
			if (interstitial != null) {
				// This shows the view whenever it exists, without checking isLoaded.
				interstitial.Show ();
			} else {
				Debug.LogWarning ("Admod is not loaded!");
			}
		}
		
		public override void OnDestroy() 
		{
			// The base version runs first and clears subscribers, then the native view is
			// destroyed. Nulling the field lets a later init rebuild the view.
			base.OnDestroy();
            if (interstitial != null)
            {
                interstitial.Destroy();
			    interstitial = null;
            }
			Debug.Log ("Banner Admob was destroyed!");
		}
		
		public override AdsHelper.AdsType type {
			get {
				return AdsHelper.AdsType.Banner;
			} 
		}
	}
}
