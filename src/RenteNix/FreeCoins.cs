using CodeStage.AntiCheat.ObscuredTypes;

namespace RenteNix
{
	// The free-coin rewards; the server sets the video's.
	public class FreeCoins
	{
		public ObscuredInt RewardVideoDefault = 100;
		public ObscuredInt RewardVideoSeconds = 180;
	}
}
