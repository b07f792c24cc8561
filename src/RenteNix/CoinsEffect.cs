using System;
using UnityEngine;

namespace RenteNix
{
	// Coins flying from startObject to the credits; tells the amount when they have arrived.
	public class CoinsEffect : MonoBehaviour
	{
		public GameObject startObject;
		public float time = 1f;

		public void Show(long amount, Action<long> onEnd)
		{
			transform.position = startObject.transform.position;
			gameObject.SetActive(true);
			LeanTween.delayedCall(gameObject, time, () =>
			{
				gameObject.SetActive(false);
				if (onEnd != null)
					onEnd(amount);
			});
		}
	}
}
