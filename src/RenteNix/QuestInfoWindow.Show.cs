using System.Collections;
using UnityEngine;

namespace RenteNix
{
	// The panel's slide: down into view for a while, or until Close, then back up.
	public partial class QuestInfoWindow
	{
		private const float slideTime = 0.3f;

		public bool Hidden
		{
			get { return hidden; }
		}

		private IEnumerator ShowCurrentQuestInfo(float time)
		{
			hidden = false;
			close = false;
			LeanTween.value(gameObject, anchor.SetOffsetY, 50f, 0f, slideTime);
			float t = 0f;
			while (t < time + slideTime && !close)
			{
				yield return null;
				t += Time.deltaTime;
			}
		}

		private IEnumerator HideCurrentQuestInfo()
		{
			LeanTween.value(gameObject, anchor.SetOffsetY, anchor.AnchorOffsetPixels.y, 50f, slideTime);
			yield return new WaitForSeconds(slideTime);
			close = false;
			hidden = true;
		}
	}
}
