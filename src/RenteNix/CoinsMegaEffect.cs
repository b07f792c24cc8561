using UnityEngine;

namespace RenteNix
{
	// A shower of coins over the screen: shown by activating its object, it hides itself when done.
	public class CoinsMegaEffect : MonoBehaviour
	{
		public float duration = 2f;

		public void Init(string sprite, float scale)
		{
		}

		void OnEnable()
		{
			LeanTween.delayedCall(gameObject, duration, () => gameObject.SetActive(false));
		}
	}
}
