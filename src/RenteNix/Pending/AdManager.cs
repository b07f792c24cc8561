using SolvoTix;

namespace RenteNix
{
	// Only the ad settings that the server's reply sets (HTTP), until AdManager.cs comes into the build (issue 10).
	[CSingleton(true)]
	public class AdManager : CSingleton<AdManager>
	{
		public float MinimalSecondsBetweenAds { get; set; }
		public int UnityAdsN { get; set; }
		public int AdsMinimalLevel { get; set; }
		public int StartAppN { get; set; }
		public int AdsBannerMinimalLevel { get; set; }
		public bool AdsBannerOn { get; set; }
		public int CrossSellPromoN { get; set; }
	}
}
