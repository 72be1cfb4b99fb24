/*
 * Shared Unity Ads logic for placements of either kind, with subclasses supplying only type. init
 * waits one frame and then raises ready or load-failed from a single readiness check. ShowAds
 * shows the AdsId placement, and HandleShowResult turns the outcome into an analytics report plus
 * the matching base event.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

namespace Quariro.Unity.Ads.AdsProvider{
	/// <summary>
	/// Unity ads provider. (support Interstitial and Reward)
	/// </summary>
	public abstract class UnityAdsProviderBase : AdsProviderBase {
		// Unity ads ID for mobile games (iOS and Android), NOT for PC
		public string AdsId = "video";

		#region IAdsProvider implementation
		
		public override string provider {
			get {
				return "Unity";
			}
		}

        IEnumerator OnAdsInited()
        {
            // The check runs after a one-frame wait and is never retried, so a placement that
            // becomes ready later gets no ready event.
            yield return 0;
            if (UnityEngine.Advertisements.Advertisement.IsReady())
            {
                OnAdsReady();
            }
            else
            {
                OnAdsLoadFailed();
            }
        }

        public override void init ()
        {
			StartCoroutine (OnAdsInited ());
		}

		public override bool isEnable ()
		{
			return true;
		}

		public override bool isReady {
			get {
				// This logs on every access, whatever IsReady returns.
				Debug.Log("Unity is ready");
				return UnityEngine.Advertisements.Advertisement.IsReady();
			}
		}
		

		protected void HandleShowResult(ShowResult result) {
			// Finished maps to view-completed, Skipped to user-skip and Failed to view-failed,
			// with each outcome reported to GA with a value of 0.
			switch (result)
			{
			case ShowResult.Finished: 
				BambooBattle.Cloud.GA.report("Ads", "WatchVideo", "ResultFinished", 0);
				OnAdsViewCompleted();
				break;
			case ShowResult.Skipped:
				BambooBattle.Cloud.GA.report("Ads", "WatchVideo", "ResultSkipped", 0);
				OnAdsUserSkip();
				break;
			case ShowResult.Failed:
				BambooBattle.Cloud.GA.report("Ads", "WatchVideo", "ResultNotFinished", 0);
				OnAdsViewFailed();
				break;
			}
		}

		public override void ShowAds ()
		{
			// HandleShowResult is passed as the callback, so the result events fire when Unity Ads
			// reports the outcome and not when this method returns.
			var options = new ShowOptions { resultCallback = HandleShowResult };
			UnityEngine.Advertisements.Advertisement.Show(AdsId, options);
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
		}
		#endregion
	}
}
