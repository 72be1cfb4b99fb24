// Stand-in for the Google Mobile Ads (AdMob) Unity plugin: ads that load at once and, when shown, open and close straight away
// (a rewarded video rewards first unless a test sets it closed early).
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top,
		Bottom,
	}

	public enum Gender
	{
		Unknown,
		Male,
		Female,
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize(0, 0);

		public AdSize(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
	}

	public class AdRequest
	{
		public HashSet<string> Keywords { get; } = new HashSet<string>();
		public List<string> TestDevices { get; } = new List<string>();
		public DateTime? Birthday { get; private set; }
		public Gender? Gender { get; private set; }
		public bool? TagForChildDirectedTreatment { get; private set; }
		public Dictionary<string, string> Extras { get; } = new Dictionary<string, string>();

		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }

		public override string ToString()
		{
			return Message;
		}
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	// Shared state and events of the three ad kinds.
	public abstract class AdBase
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;

		protected bool loaded;

		public bool IsLoaded()
		{
			return loaded;
		}

		protected void Load()
		{
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		// Full-screen ads: shows the loaded ad, which the user then closes.
		protected void Present(Action whileOpen)
		{
			if (!loaded)
			{
				return;
			}
			loaded = false;
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			whileOpen?.Invoke();
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class BannerView : AdBase
	{
		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			AdUnitId = adUnitId;
			Size = adSize;
			Position = position;
		}

		public string AdUnitId { get; private set; }
		public AdSize Size { get; private set; }
		public AdPosition Position { get; private set; }
		public bool Visible { get; private set; }

		public void LoadAd(AdRequest request)
		{
			Load();
		}

		public void Show()
		{
			Visible = true;
		}

		public void Destroy()
		{
			Visible = false;
			loaded = false;
		}
	}

	public class InterstitialAd : AdBase
	{
		public InterstitialAd(string adUnitId)
		{
			AdUnitId = adUnitId;
		}

		public string AdUnitId { get; private set; }

		public void LoadAd(AdRequest request)
		{
			Load();
		}

		public void Show()
		{
			Present(null);
		}

		public void Destroy()
		{
			loaded = false;
		}
	}

	public class RewardBasedVideoAd : AdBase
	{
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

		public event EventHandler<Reward> OnAdRewarded;

		// The unit of the last request.
		public string AdUnitId { get; private set; }

		// False: the user closes the video before it earns the reward (what a test sets).
		public static bool watchedToEnd = true;

		RewardBasedVideoAd()
		{
		}

		public void LoadAd(AdRequest request, string adUnitId)
		{
			AdUnitId = adUnitId;
			Load();
		}

		public void Show()
		{
			Present(() =>
			{
				if (watchedToEnd)
				{
					OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
				}
			});
		}
	}
}

namespace GoogleMobileAds.iOS
{
	// The native iOS bridge; there is no native side here, so each call does nothing.
	internal static class Externs
	{
		public static IntPtr GADUCreateRequest()
		{
			return IntPtr.Zero;
		}

		public static void GADUAddKeyword(IntPtr request, string keyword) { }
		public static void GADUAddTestDevice(IntPtr request, string deviceId) { }
		public static void GADUSetBirthday(IntPtr request, int year, int month, int day) { }
		public static void GADUSetGender(IntPtr request, int genderCode) { }
		public static void GADUTagForChildDirectedTreatment(IntPtr request, bool childDirectedTreatment) { }
		public static void GADUSetExtra(IntPtr request, string key, string value) { }
		public static void GADUSetRequestAgent(IntPtr request, string requestAgent) { }
	}
}
