/*
 * hasJailbreak always returns false without checking anything.
 */
using UnityEngine;

namespace SolvoTix
{
	public class CJBDetect
	{
		public CJBDetect() {}

		public static bool hasJailbreak
        {
			get
            {
				return false;
            }
		}
	}
}
