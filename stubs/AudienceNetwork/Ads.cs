// Stand-in for Facebook Audience Network (AudienceNetwork): ads that load at once and report their display through the callbacks.
using UnityEngine;

namespace AudienceNetwork
{
	public class AdView
	{
		bool loaded;

		public AdView(string placementId, AdSize size)
		{
			PlacementId = placementId;
			Size = size;
		}

		public string PlacementId { get; private set; }
		public AdSize Size { get; private set; }
		public GameObject Owner { get; private set; }
		public double? ShownAtY { get; private set; }
		public FBAdViewBridgeCallback AdViewDidLoad { get; set; }
		public FBAdViewBridgeCallback AdViewWillLogImpression { get; set; }
		public FBAdViewBridgeCallback AdViewDidClick { get; set; }
		public FBAdViewBridgeErrorCallback AdViewDidFailWithError { get; set; }

		public void Register(GameObject gameObject)
		{
			Owner = gameObject;
		}

		/// <summary>
		/// This stub marks the ad loaded and calls AdViewDidLoad at once, never failing, where
		/// Audience Network fetches it over the network and reports later.
		/// </summary>
		public void LoadAd()
		{
			loaded = true;
			AdViewDidLoad?.Invoke();
		}

		public bool Show(double y)
		{
			if (!loaded)
			{
				return false;
			}
			ShownAtY = y;
			AdViewWillLogImpression?.Invoke();
			return true;
		}

		public void Dispose()
		{
			loaded = false;
			ShownAtY = null;
			Owner = null;
		}
	}

	public class InterstitialAd
	{
		bool loaded;

		public InterstitialAd(string placementId)
		{
			PlacementId = placementId;
		}

		public string PlacementId { get; private set; }
		public GameObject Owner { get; private set; }
		public FBInterstitialAdBridgeCallback InterstitialAdDidLoad { get; set; }
		public FBInterstitialAdBridgeCallback InterstitialAdWillLogImpression { get; set; }
		public FBInterstitialAdBridgeCallback InterstitialAdDidClick { get; set; }
		public FBInterstitialAdBridgeCallback InterstitialAdDidClose { get; set; }
		public FBInterstitialAdBridgeErrorCallback InterstitialAdDidFailWithError { get; set; }

		public void Register(GameObject gameObject)
		{
			Owner = gameObject;
		}

		public void LoadAd()
		{
			loaded = true;
			InterstitialAdDidLoad?.Invoke();
		}

		// Shows the loaded ad, which the user then closes; an ad is shown once.
		public bool Show()
		{
			if (!loaded)
			{
				return false;
			}
			// The close callback follows the impression at once here; in Audience Network it waits
			// for the user.
			loaded = false;
			InterstitialAdWillLogImpression?.Invoke();
			InterstitialAdDidClose?.Invoke();
			return true;
		}

		public void Dispose()
		{
			loaded = false;
			Owner = null;
		}
	}
}

namespace AudienceNetwork.Utility
{
	public static class AdUtility
	{
		public static double height()
		{
			return Screen.height;
		}
	}
}
