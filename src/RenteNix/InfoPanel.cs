using System;

namespace RenteNix
{
	// The machine's top panel; tells its listeners of a new level.
	public class InfoPanel : MonoBehaviourGM
	{
		public event Action<int> OnLevelUp;

		public void LevelUp(int level)
		{
			if (OnLevelUp != null)
				OnLevelUp(level);
		}
	}
}
