using System.Xml.Linq;

namespace RenteNix
{
	// The config's base chances of the special symbols and the bonus game (<probabilites> attributes, percent).
	public class Probabilities : ProbabilityReader, IXmlInfo
	{
		public float collectionItem;
		public float specialScatter;
		public float diamonds;
		public float bonusGame;
		// The bonus game's chance after the logic's override (-1 keeps the base).
		public float bonusGameWanted;
		// The config's bonus-game chance, the default for a machine without its own.
		private float configBonusGame;

		public void Load(XElement xel)
		{
			XElement prob = xel == null ? null : xel.Element("probabilites");
			if (prob == null)
				return;
			specialScatter = LoadValue(prob, "specialScatter", 1, 0.01f);
			bonusGame = configBonusGame = LoadValue(prob, "bonusGame", 0.3f, 0.01f);
			collectionItem = prob.FloatAttribute("collectionItem", 0f);
			RefreshBonusGameSpins();
		}

		// A machine's own bonus-game and diamond chances (fractions).
		public void LoadMachine(XElement machine)
		{
			bonusGame = machine.FloatAttribute("bonusGameWanted", configBonusGame);
			diamonds = machine.FloatAttribute("diamonds", 0f);
			RefreshBonusGameSpins();
		}

		// 0.015 gives "1.5".
		public string GetProbabilityInPercents(float p)
		{
			return (p * 100f).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
		}

		public void RefreshBonusGameSpins()
		{
			GameLogicEx logic = GameManager.Instance.gameLogic;
			float cf = logic == null ? -1f : (float)logic.coefficients.BonusGameCoefficientOverride;
			bonusGameWanted = cf < 0 ? bonusGame : bonusGame * cf;
		}
	}
}
