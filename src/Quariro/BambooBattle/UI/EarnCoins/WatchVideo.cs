/*
 * A button that plays a rewarded video ad and grants Coins through an "AddCoins" broadcast to
 * "Panel" once a view completes. It holds one provider at a time from the scene's AdsManagerV2,
 * subscribes to that provider's events and mirrors its readiness onto the button's interactable
 * state. A load failure retires the provider and takes the next one, and a completed view picks a
 * new one. StartWatchVideo answers broadcasts of that name.
 */
using UnityEngine;
using UnityEngine.UI;

using Quariro.Unity.Ads.AdsProvider;
using Quariro.Unity.Ads;
using Quariro.Unity;
using Quariro.Unity.Audio;
using Quariro.BambooBattle.Cloud;

namespace Quariro.BambooBattle.UI.EarnCoins
{
    public class WatchVideo : GameBehaviour
    {
        public int Coins = 5000;

		private AdsManagerV2 mAdsManager;

		private IAdsProvider mProvider;

        protected override void ReadyStart()
        {
            mAdsManager = FindObjectOfType<AdsManagerV2>();
			PickNextProvider ();
        }

		/// <summary>
		/// Always unsubscribes mProvider, not the argument, so it must run before mProvider is
		/// replaced; otherwise the old provider's events keep reaching this object.
		/// </summary>
		void CleanEvent(IAdsProvider provider)
		{
			if (mProvider != null) {
				mProvider.AdsReady -= OnProviderReady;
				mProvider.AdsViewCompleted -= OnProviderViewCompleted;
				mProvider.AdsLoadFailed -= OnProviderLoadFail;
			}
		}

		void RegisterEvent(IAdsProvider provider)
		{
			if (provider != null) {
				provider.init ();
				provider.AdsViewCompleted += OnProviderViewCompleted;
				provider.AdsReady += OnProviderReady;
				provider.AdsLoadFailed += OnProviderLoadFail;
				// Reads mProvider, so callers assign the new provider before calling this method.
				GetComponent<Button> ().interactable = mProvider.isReady;
			}
		}

		void PickNextProvider ()
		{
			if (mAdsManager != null) {
				CleanEvent (mProvider);
				mProvider = mAdsManager.GetProvider (AdsHelper.AdsType.Reward);
				RegisterEvent (mProvider);
			}
		}

		void OnProviderLoadFail()
		{
			GetComponent<Button> ().interactable = false;
			// If poid ad fail, then retire current ad id and try another one
			CleanEvent (mProvider);
			mProvider = mAdsManager.RetireAndGetNextProvider (mProvider);
			RegisterEvent (mProvider);
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			CleanEvent (mProvider);
		}

		void OnProviderReady()
		{
			GetComponent<Button> ().interactable = mProvider.isReady;
		}

		void OnProviderViewCompleted ()
		{
			GameObject.Find ("Panel").BroadcastMessage ("AddCoins", Coins);
			PickNextProvider ();
		}

		public void StartWatchVideo (string from)
		{
			if (mProvider != null && mProvider.isReady) {
				Debug.Log ("ready to show Ads");
				mProvider.ShowAds ();
			} else {
				if (mProvider != null) {
					// When no provider is ready, the player gets a warning broadcast instead of a
					// video.
					GA.report ("Ads", "WatchVideoNotReady", mProvider.provider);
				}
				Debug.Log ("Ads not ready");
				GameObject.Find ("Panel").BroadcastMessage ("AddCoinsWarning", QuariroUtils.GetMessageBundle ().Get ("watch_video_fail"));
			}
		}
		
    }

}
