using UnityEngine;

namespace RenteNix
{
	// The machine's top panel: the experience that the player gains.
	public class InfoPanel : MonoBehaviourGM
	{
		public long Experience { get; private set; }

		public void AddExperience(int amount)
		{
			Experience += amount;
		}
	}
}
