using SolvoTix;

namespace RenteNix
{
	// Interim, for issue 12 only (issue 9 brings in the tree's UserActions): actions are not sent.
	public class UserActions : CSingleton<UserActions>
	{
		public enum UserAction
		{
			TOURNAMENT_START
		}

		public void LogAction(UserAction action, params object[] contents)
		{
		}
	}
}
