// Stand-in for the ads service: every interstitial and rewarded video shows at once and reports that it finished.
using System;

namespace AdsService
{
	public static class Advertisement
	{
		public static int InterstitialsShown;
		public static int VideosShown;

		public static void Reset()
		{
			InterstitialsShown = 0;
			VideosShown = 0;
		}

		public static void ShowInterstitial(Action<bool> finished)
		{
			InterstitialsShown++;
			if (finished != null)
				finished(true);
		}

		public static void ShowRewardedVideo(Action<bool> finished)
		{
			VideosShown++;
			finished(true);
		}
	}
}
