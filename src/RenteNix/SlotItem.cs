using UnityEngine;

namespace RenteNix
{
	// A symbol on the reels.
	public class SlotItem : MonoBehaviourGM
	{
		public char Sign;

		// A copy of the symbol flies to the side panel, which then counts it.
		public void MoveToSideWindow(SideInfoWindow sideInfoWindow)
		{
			GameObject copy = Instantiate(gameObject, transform.position, transform.rotation);
			LeanTween.move(copy, sideInfoWindow.GetSymbolPos(), 0.6f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
			{
				Destroy(copy);
				sideInfoWindow.UpdateQuest();
			});
		}
	}
}
