using System;
using System.Collections;
using UnityEngine;

namespace RenteNix
{
	// Coins that fly out of startObject; the amount is handed on when they have landed.
	public class CoinsEffect : MonoBehaviour
	{
		public GameObject startObject;
		public float time = 1f;

		public void Show(long amount, Action<long> onEnd)
		{
			StartCoroutine(Fly(amount, onEnd));
		}

		IEnumerator Fly(long amount, Action<long> onEnd)
		{
			yield return new WaitForSeconds(time);
			if (onEnd != null)
				onEnd(amount);
		}
	}
}
