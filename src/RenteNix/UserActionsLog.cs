using System.Collections.Generic;
using SolvoTix;

namespace RenteNix
{
	// Only the part of UserActions (UserActions.cs, issue 9) that the quests call; give way to it.
	public class UserActions : CSingleton<UserActions>
	{
		public enum UserAction
		{
			BONUS_GET = 15
		}

		public enum BonusTypes
		{
			quest = 1,
			collection
		}

		public readonly List<string> actions = new List<string>();

		public void LogAction(UserAction action, params object[] contents)
		{
			actions.Add((int)action + ";" + string.Join(";", contents));
		}
	}
}
