using UnityEngine;

namespace RenteNix
{
	// The coin store window's controller (tag "coinsStore"): pays what it is given and shows a purchase's result.
	public class CoinStore : MonoBehaviourGM
	{
		public tk2dTextMesh creditsText;
		public GameObject winEffect;
		public GameObject errorMessage;

		public void AddCredits(long amount)
		{
			gm.IncActualCredits(amount);
			RefreshCredits();
		}

		public void OnPurchaseDone(string itemId)
		{
			RefreshCredits();
		}

		public void ShowWinEffect()
		{
			if (winEffect)
				winEffect.SetActive(true);
		}

		public void ShowErrorMessage()
		{
			if (errorMessage)
				errorMessage.SetActive(true);
		}

		private void RefreshCredits()
		{
			if (creditsText)
				creditsText.text = gm.ActualCredits.ToString();
		}
	}
}
