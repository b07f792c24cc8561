using System.Collections.Generic;
using UnityEngine;

namespace SolvoTix
{
	public static class CUtils
	{
		// Null-safe; only touches the object when the state really changes.
		public static void SetActive(GameObject pObject, bool pState)
		{
			if (pObject != null && pObject.activeSelf != pState)
			{
				pObject.SetActive(pState);
			}
		}

		// Screen resolutions from the smallest to the largest, so the last one is the biggest.
		public static List<Resolution> GetAvalibleResolutions()
		{
			List<Resolution> list = new List<Resolution>(Screen.resolutions);
			list.Sort((a, b) => a.width != b.width ? a.width.CompareTo(b.width) : a.height.CompareTo(b.height));
			return list;
		}

		public static T[] GetArray<T>(List<T> pList)
		{
			return pList.ToArray();
		}
	}
}
