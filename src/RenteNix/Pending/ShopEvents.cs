using System.Collections.Generic;

namespace RenteNix
{
	// Only the shop's balance changes that HTTP sends, until ShopEvents.cs comes into the build (issue 10).
	public class ShopEvents
	{
		public static Dictionary<string, List<long>> doneEvents = new Dictionary<string, List<long>>();

		public static void ClearEvents()
		{
			doneEvents.Clear();
		}
	}
}
