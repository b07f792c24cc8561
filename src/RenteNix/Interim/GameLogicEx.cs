namespace RenteNix
{
	// Interim, for issue 12 only (issue 10 brings in the tree's GameLogicEx): the stored logic.
	public class GameLogicEx
	{
		public enum Logics
		{
			brainA = 0,
			brainB = 1,
			brainC = 2,
		}

		public Logics CurentLogic
		{
			get { return (Logics)Storage.GetInt("curentLogic", 1); }
		}
	}
}
