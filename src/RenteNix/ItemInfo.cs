namespace RenteNix
{
	// How a hunt target moves and how likely a shot hits it.
	public class ItemInfo
	{
		public float moveTime;
		public float probability;
	}
}
