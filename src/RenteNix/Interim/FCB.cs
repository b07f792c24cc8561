using UnityEngine;

namespace RenteNix
{
	// Interim, for issue 12 only (issue 9 brings in the tree's FCB): Facebook stays signed out;
	// a share dialog's outcome comes from Prime31.FacebookManager.
	public class FCB : MonoBehaviourGM
	{
		public void Login()
		{
		}

		public void Logout()
		{
		}

		public void Share()
		{
		}

		public void DoShare(string name, string desc, string wantedLink = null)
		{
		}
	}
}
