namespace RenteNix
{
	// A machine's symbol as its config names it.
	public class SlotItemInfo
	{
		public string spriteName;
	}
}
