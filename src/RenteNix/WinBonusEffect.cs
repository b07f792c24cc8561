using System;
using UnityEngine;

namespace RenteNix
{
	// The "you win" popup: shows the win for a time, then calls back.
	public class WinBonusEffect : MonoBehaviour
	{
		public tk2dTextMesh winText;

		public void ShowYouWin(float time, string win, Action onEnd)
		{
			gameObject.SetActive(true);
			winText.text = win;
			LeanTween.delayedCall(time, () =>
			{
				gameObject.SetActive(false);
				onEnd();
			});
		}
	}
}
