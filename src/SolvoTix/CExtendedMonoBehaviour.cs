using UnityEngine;

namespace SolvoTix
{
	// MonoBehaviour with cached component accessors. It defines no Awake/Start, so subclasses
	// keep their own.
	public class CExtendedMonoBehaviour : MonoBehaviour
	{
		private Transform cachedTrans;
		private GameObject cachedGObject;
		private RectTransform cachedRectTrans;
		private Transform cachedRoot;
		private Canvas cachedCanvas;

		public Transform trans
		{
			get
			{
				if (cachedTrans == null)
					cachedTrans = transform;
				return cachedTrans;
			}
		}

		public GameObject gObject
		{
			get
			{
				if (cachedGObject == null)
					cachedGObject = gameObject;
				return cachedGObject;
			}
		}

		// Null when the object has a plain Transform.
		public RectTransform rectTrans
		{
			get
			{
				if (cachedRectTrans == null)
					cachedRectTrans = transform as RectTransform;
				return cachedRectTrans;
			}
		}

		// Topmost transform of the hierarchy, read on first use.
		public Transform root
		{
			get
			{
				if (cachedRoot == null)
					cachedRoot = transform.root;
				return cachedRoot;
			}
		}

		public Canvas canvas
		{
			get
			{
				if (cachedCanvas == null)
					cachedCanvas = GetComponent<Canvas>();
				return cachedCanvas;
			}
		}

		protected virtual void OnApplicationQuit()
		{
		}
	}
}
