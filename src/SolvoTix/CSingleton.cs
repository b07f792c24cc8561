using UnityEngine;

namespace SolvoTix
{
	// MonoBehaviour singleton: an instance placed in the scene registers itself in Awake,
	// otherwise the first read of Instance creates one on a new GameObject.
	public abstract class CSingleton<T> : MonoBehaviour where T : CSingleton<T>
	{
		private static T instance;

		private bool singletonReady = false;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					T created = go.AddComponent<T>();
					// Awake normally registered it already; this covers the case it did not.
					instance = created;
					created.Setup();
				}
				return instance;
			}
		}

		// True when there is no live instance; never creates one.
		public static bool IsNull
		{
			get { return instance == null; }
		}

		protected virtual void Awake()
		{
			if (instance == null)
			{
				instance = (T)this;
			}
			else if (instance != this)
			{
				// A second copy (e.g. a persistent one met again on scene reload) is removed.
				Destroy(this);
				return;
			}
			Setup();
		}

		private void Setup()
		{
			if (singletonReady)
			{
				return;
			}
			singletonReady = true;

			object[] attrs = typeof(T).GetCustomAttributes(typeof(CSingletonAttribute), true);
			if (attrs.Length > 0 && ((CSingletonAttribute)attrs[0]).Persistent)
			{
				DontDestroyOnLoad(gameObject);
			}
			Init();
		}

		protected virtual void Init()
		{
		}

		protected virtual void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
