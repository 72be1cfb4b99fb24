// Stand-in for UnityEngine.Advertisements (Unity Ads): always ready; showing reports Finished through the callback.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed = 0,
		Skipped = 1,
		Finished = 2
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static int showCount;

		public static bool IsReady() => true;

		public static bool IsReady(string placementId) => true;

		public static void Show(string placementId, ShowOptions options)
		{
			showCount++;
			options?.resultCallback?.Invoke(ShowResult.Finished);
		}
	}
}
