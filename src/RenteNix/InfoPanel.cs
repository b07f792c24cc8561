using System;

namespace RenteNix
{
	// The machine's top panel; tells its listeners of a new level.
	public class InfoPanel : MonoBehaviourGM
	{
		public event Action<int> OnLevelUp;
		public long Experience { get; private set; }

		public void AddExperience(int amount)
		{
			Experience += amount;
		}
	}
}
