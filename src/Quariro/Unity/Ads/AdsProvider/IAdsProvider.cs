namespace Quariro.Unity.Ads.AdsProvider
{
	/// <summary>
	/// One ad network's adapter for one kind of ad.
	/// </summary>
	public interface IAdsProvider
	{
		event AdsHelper.AdsEventHandler AdsReady;
		event AdsHelper.AdsEventHandler AdsLoadFailed;
		event AdsHelper.AdsEventHandler AdsViewCompleted;
		event AdsHelper.AdsEventHandler AdsUserSkip;
		event AdsHelper.AdsEventHandler AdsViewFailed;

		void init();
		string provider { get; }
		bool isReady { get; }
		void ShowAds();
		AdsHelper.AdsType type { get; }
		bool isEnable();
	}
}
