using UnityEngine;

namespace RenteNix
{
	// Ends the step on screen: the target gets its layer back, touches reach every layer again
	// and the step is stored as done. A next step of the same group follows on at once.
	public partial class Tutorial
	{
		public void HideTutorial()
		{
			if (!tutorialActive)
			{
				return;
			}
			tutorialActive = false;
			if (tutObject != null)
			{
				tutObject.layer = objLayer;
				tk2dUIItem btn = tutObject.GetComponent<tk2dUIItem>();
				if (btn)
				{
					btn.OnClick -= HideTutorial;
				}
			}
			uiCamera.AssignRaycastLayerMask(-1);
			Storage.SetBool("tut_" + activeID, true);
			GoogleAnalyticsFirstPassEvent();
			activeID = null;
			activeTutInfo = null;

			TutInfo next = WannaShowTutorial(mode, false);
			if (next != null && actualGroup != -1 && next.group == actualGroup && ShowTutorial(next, true))
			{
				return;
			}
			actualGroup = -1;
			tutObject = null;
			if (arrowHighlight)
			{
				Destroy(arrowHighlight);
				arrowHighlight = null;
			}
			arrow.gameObject.Deactivate();
			queen.gameObject.Deactivate();
			shade.gameObject.Deactivate();
			spotlight.Deactivate();
		}
	}
}
