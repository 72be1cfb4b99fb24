using UnityEngine;
using GoogleMobileAds.Api;
using Quariro.Unity.Ads.AdsProvider;

namespace Quariro.Unity.Ads.AdsProvider.Reward{
	/// <summary>
	/// AdMob rewarded video; loads only when remote config enables it.
	/// </summary>
	public class AdmobRewardAdsProvider : AdsProviderBase {
		public string AndroidId = "YOUR_ADMOB_ANDROID_AD_UNIT_ID";
		public string iOSId = "YOUR_ADMOB_IOS_AD_UNIT_ID";
		
		RewardBasedVideoAd interstitial;
		bool isLoaded = false;
		bool isRewarded = false;
		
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
			// Reads "IsEnable" under "Admob_Interstitial"; when this is false, LoadInterstitial
			// returns before any request is made.
			return BambooBattle.Cloud.ParseConfigHelper.getBool("Admob_Interstitial", "IsEnable");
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
			
			if(interstitial == null)
			{
				// RewardBasedVideoAd.Instance is a shared singleton, so handlers attached here
				// receive every rewarded event from the SDK.
				interstitial = RewardBasedVideoAd.Instance;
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
			
			// Raised when the video has been watched far enough to earn the reward.
			interstitial.OnAdRewarded += (object sender, GoogleMobileAds.Api.Reward e) => {
				isRewarded = true;
			};
			
			// Raised when the ad is closed.
			interstitial.OnAdClosed += (object sender, System.EventArgs e) => {
				mainAQ.InvokeLater(() => {
					// The next request goes out before subscribers hear of completion, or of a skip
					// when the video was closed before its reward.
					RequestNextAd();
					if (isRewarded) {
						OnAdsViewCompleted();
					} else {
						OnAdsUserSkip();
					}
				});
			};
			
			// Create an empty ad request.
			Debug.Log("Load Admob");
			RequestNextAd();
		}
		
		void RequestNextAd(){
			AdRequest request = new AdRequest.Builder().Build();
			
			// The unit id goes with each LoadAd call, not with construction.
			string id = Application.platform == RuntimePlatform.IPhonePlayer ? iOSId : AndroidId;
			// Cleared before each request, so isReady stays false until the new video arrives.
			isLoaded = false;
			// Load the interstitial with the request.
			interstitial.LoadAd(request, id);
		}
		
		public void ShowInterstitial(){
			// Checks the SDK's own load state, not the isLoaded flag.
			if (interstitial != null && interstitial.IsLoaded()) {
				isRewarded = false;
				interstitial.Show ();
			} else {
				Debug.LogWarning ("Admod is not loaded!");
			}
		}
		
		public override void OnDestroy() 
		{
			// Only drops the reference; the shared instance itself is not destroyed.
			if (interstitial != null) {
				interstitial = null;
			}
			Debug.Log ("Reward Admob was destroyed!");
		}
		
		public override AdsHelper.AdsType type {
			get {
				return AdsHelper.AdsType.Reward;
			} 
		}
	}
}
