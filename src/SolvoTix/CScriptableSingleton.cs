using UnityEngine;

namespace SolvoTix
{
	// ScriptableObject singleton loaded from Resources by its CAssetPath (type name if none);
	// without an asset a default instance is created.
	public abstract class CScriptableSingleton<T> : ScriptableObject where T : CScriptableSingleton<T>
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					object[] attrs = typeof(T).GetCustomAttributes(typeof(CAssetPathAttribute), true);
					string path = attrs.Length > 0 ? ((CAssetPathAttribute)attrs[0]).Path : typeof(T).Name;
					instance = Resources.Load<T>(path);
					if (instance == null)
					{
						instance = ScriptableObject.CreateInstance<T>();
					}
				}
				return instance;
			}
		}
	}
}
