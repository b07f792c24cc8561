using UnityEngine;

namespace RenteNix
{
	// The panel's slides: in from the edge to its tab, and open or closed from the tab.
	public partial class SideInfoWindow
	{
		private const float slideTime = 0.3f;

		public bool Visible
		{
			get { return visible; }
		}

		public void ToggleWindow()
		{
			button.enabled = false;
			visible = !visible;
			if (visible)
			{
				RefreshLeagueInfo();
			}
			LeanTween.moveLocalX(gameObject, xStart + (visible ? visibleX : inVisibleX), slideTime).setEase(LeanTweenType.easeOutQuad).setOnComplete(Toggled);
		}

		private void Show(bool show)
		{
			Init();
			RefreshLeagueInfo();
			button.enabled = false;
			LeanTween.moveLocalX(gameObject, xStart + (show ? inVisibleX : hiddenX), slideTime).setEase(LeanTweenType.easeOutQuad).setOnComplete(OnShowActionEnd).setOnCompleteParam(show);
		}
	}
}
