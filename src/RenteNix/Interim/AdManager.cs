using System;
using SolvoTix;

namespace RenteNix
{
	// Interim, for issue 12 only (issue 10 brings in the tree's AdManager): no ad is ever loaded.
	public class AdManager : CSingleton<AdManager>
	{
		public enum RewardedVideoSource
		{
			none = 0,
			freeCoinsItem = 1,
			freeCoinsButton = 2,
			rateUs = 3,
			videoRewardBooster = 4,
		};

		public enum AdProvider
		{
			AdMob = 0,
			Chartboost,
			AdColony,
			UnityAds,
		}

		public event Action<AdProvider, RewardedVideoSource> OnRewardVideoSucces;
		public event Action<AdProvider, RewardedVideoSource> OnRewardVideoFailed;

		public bool IsRewardedVideoAvailable()
		{
			return false;
		}

		public void ShowRewardedVideo(RewardedVideoSource source)
		{
			if (OnRewardVideoFailed != null)
				OnRewardVideoFailed(AdProvider.AdMob, source);
		}

		public void HideBanner()
		{
		}
	}
}
