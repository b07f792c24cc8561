using UnityEngine;

namespace RenteNix
{
	// A MonoBehaviour that reaches the GameManager as gm.
	public class MonoBehaviourGM : MonoBehaviour
	{
		private GameManager gameManager;

		protected GameManager gm
		{
			get
			{
				if (gameManager == null)
				{
					gameManager = GameManager.Instance;
				}
				return gameManager;
			}
		}

		public virtual void OnDestroy()
		{
			gameManager = null;
		}
	}

	// A plain class that reaches the GameManager as gm.
	public class ObjectGM
	{
		protected GameManager gm
		{
			get { return GameManager.Instance; }
		}
	}
}
