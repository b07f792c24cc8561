using System;
using SolvoTix;
using UnityEngine;

namespace RenteNix
{
	// Interim, for issue 12 only (issue 9 brings in the tree's PlayerImages): no picture is downloaded.
	public class PlayerImages : CSingleton<PlayerImages>
	{
		public Texture2D GetTexture(string userID, Action<Texture2D> completionHandler, int size = 0)
		{
			return null;
		}
	}
}
