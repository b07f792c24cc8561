// Stand-in for Google Mobile Ads: an ad loads only where a test sets AdNetwork.Fill.
using System;

namespace GoogleMobileAds.Api
{
	// Stand-in only: whether the network has an ad to give.
	public static class AdNetwork
	{
		public static bool Fill;
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdSize
	{
		// Height in density-independent pixels.
		public int Height;

		public static readonly AdSize SmartBanner = new AdSize { Height = 90 };
	}

	public enum AdPosition
	{
		Bottom
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message;
	}

	public class Reward : EventArgs
	{
	}

	// The load every ad kind shares: loaded if the network fills, else a failure event.
	public abstract class AdBase
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		protected bool loaded;

		// The network answers a moment later, as the SDK does.
		protected void Load()
		{
			bool fill = AdNetwork.Fill;
			loaded = false;
			LeanTween.delayedCall(0.1f, () =>
			{
				loaded = fill;
				if (loaded)
					Raise(OnAdLoaded, this, EventArgs.Empty);
				else
					Raise(OnAdFailedToLoad, this, new AdFailedToLoadEventArgs { Message = "No fill" });
			});
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		protected static void Raise<T>(EventHandler<T> handler, object sender, T args)
		{
			if (handler != null)
				handler(sender, args);
		}
	}

	public class BannerView : AdBase
	{
		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
		}

		public void LoadAd(AdRequest request) { Load(); }
		public void Show() { }
		public void Hide() { }
		public void Destroy() { loaded = false; }
	}

	public class InterstitialAd : AdBase
	{
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request) { Load(); }

		// The viewer sees the ad and closes it.
		public void Show()
		{
			if (!loaded)
				return;
			loaded = false;
			Raise(OnAdOpening, this, EventArgs.Empty);
			Raise(OnAdClosed, this, EventArgs.Empty);
		}

		public void Destroy() { loaded = false; }
	}

	public class RewardBasedVideoAd : AdBase
	{
		public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();

		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		public void LoadAd(AdRequest request, string adUnitId) { Load(); }

		// The viewer watches the video to the end and closes it.
		public void Show()
		{
			if (!loaded)
				return;
			loaded = false;
			Raise(OnAdStarted, this, EventArgs.Empty);
			Raise(OnAdRewarded, this, new Reward());
			Raise(OnAdClosed, this, EventArgs.Empty);
		}
	}
}
