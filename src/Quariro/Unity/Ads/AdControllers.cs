using Quariro.Unity.Ads.AdsProvider;
using UnityEngine;

namespace Quariro.Unity.Ads
{
	/// <summary>
	/// Shows a banner from the scene's AdsManagerV2 as soon as one is loaded.
	/// </summary>
	public class BannerViewController : MonoBehaviour
	{
		private IAdsProvider mProvider;

		public void ShowADs()
		{
			AdsManagerV2 manager = FindObjectOfType<AdsManagerV2>();
			if (manager == null)
			{
				return;
			}
			mProvider = manager.GetProvider(AdsHelper.AdsType.Banner);
			mProvider.init();
			if (mProvider.isReady)
			{
				OnReady();
			}
			else
			{
				mProvider.AdsReady += OnReady;
			}
		}

		private void OnReady()
		{
			mProvider.AdsReady -= OnReady;
			mProvider.ShowAds();
		}
	}

	/// <summary>
	/// Loads an interstitial to show on the way back home; onViewCompleted fires when the view ends in any way.
	/// </summary>
	public class ReturnHomeInterstitialController : MonoBehaviour
	{
		private IAdsProvider mProvider;

		public event AdsHelper.AdsEventHandler onViewCompleted;

		public bool isReady
		{
			get { return mProvider != null && mProvider.isReady; }
		}

		public void Preload()
		{
			AdsManagerV2 manager = FindObjectOfType<AdsManagerV2>();
			if (manager == null)
			{
				return;
			}
			mProvider = manager.GetProvider(AdsHelper.AdsType.Interstitial);
			mProvider.AdsViewCompleted += OnViewEnded;
			mProvider.AdsUserSkip += OnViewEnded;
			mProvider.AdsViewFailed += OnViewEnded;
			mProvider.init();
		}

		public void Show()
		{
			mProvider.ShowAds();
		}

		private void OnViewEnded()
		{
			Unsubscribe();
			if (onViewCompleted != null)
			{
				onViewCompleted();
			}
		}

		private void Unsubscribe()
		{
			mProvider.AdsViewCompleted -= OnViewEnded;
			mProvider.AdsUserSkip -= OnViewEnded;
			mProvider.AdsViewFailed -= OnViewEnded;
		}

		void OnDestroy()
		{
			if (mProvider != null)
			{
				Unsubscribe();
			}
		}
	}
}
