// Stand-in for UnityEngine.Advertisements (Unity Ads): ready unless set unfilled; showing reports Finished through the callback.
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
		// False: the network has no ad to fill (what a run or test sets); IsReady then answers false.
		public static bool filled = true;

		public static bool IsReady() => filled;

		public static bool IsReady(string placementId) => filled;

		public static void Show(string placementId, ShowOptions options)
		{
			showCount++;
			options?.resultCallback?.Invoke(ShowResult.Finished);
		}
	}
}
