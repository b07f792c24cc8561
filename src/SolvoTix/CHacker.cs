/*
 * Reports the device as hacked exactly when CAndroidRoot.IsDeviceRooted returns true.
 */
using UnityEngine;

namespace SolvoTix
{
	public class CHacker
	{
		public CHacker() { }

		public static bool IsDeviceHacked()
		{
			bool isHacked = false;

			isHacked = CAndroidRoot.IsDeviceRooted ();

			return isHacked;
		}
	}
}
