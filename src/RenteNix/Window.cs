using System;
using UnityEngine;

namespace RenteNix
{
	// The base of every window: shows and hides itself with a scale animation and tells its
	// subclass when each step starts and ends. A hidden window's object is inactive.
	public class Window : MonoBehaviourGM
	{
		[Space(10)]
		public float animationTime = 0.3f;

		private Vector3 defaultScale = Vector3.one;

		public virtual void Awake()
		{
			defaultScale = transform.localScale;
		}

		public virtual void OnEnable()
		{
		}

		public virtual void Update()
		{
		}

		public virtual void OnDisable()
		{
		}

		public virtual void ShowWindow(bool show, Action OnActionEnd = null)
		{
			if (show)
			{
				gameObject.SetActive(true);
				OnShowWindowStart();
				transform.localScale = Vector3.zero;
				LeanTween.scale(gameObject, defaultScale, animationTime).setOnComplete(() =>
				{
					OnShowWindowEnd();
					if (OnActionEnd != null)
						OnActionEnd();
				});
			}
			else
			{
				OnStartWindowHide();
				LeanTween.scale(gameObject, Vector3.zero, animationTime).setOnComplete(() =>
				{
					OnHideWindowEnd();
					OnWindowHidden();
					gameObject.SetActive(false);
					transform.localScale = defaultScale;
					if (OnActionEnd != null)
						OnActionEnd();
				});
			}
		}

		public virtual void HideWindow()
		{
			ShowWindow(false, null);
		}

		public virtual void OnShowWindowStart()
		{
		}

		public virtual void OnShowWindowEnd()
		{
		}

		public virtual void OnStartWindowHide()
		{
		}

		public virtual void OnHideWindowEnd()
		{
		}

		public virtual void OnWindowHidden()
		{
		}
	}

	// The scene's windows (tag "windows"): shows one by its type and tells whether one is open.
	public class Windows : MonoBehaviourGM
	{
		public DialogVindow dialog;
		public MachineInfoWindow machineInfo;

		public Window windowObject { get; private set; }

		public Window GetWindowReferenceObject(WindowType type)
		{
			switch (type)
			{
				case WindowType.dialog:
					return dialog;
				case WindowType.machineInfo:
					return machineInfo;
			}
			return null;
		}

		public void ShowWindow(WindowType type, Action onShowEnd = null)
		{
			Window w = GetWindowReferenceObject(type);
			if (w == null)
				return;
			windowObject = w;
			w.ShowWindow(true, onShowEnd);
		}

		// The window opens the same from any button.
		public void ShowWindow(WindowType type, Action onShowEnd, Action onHideEnd, GameObject from)
		{
			ShowWindow(type, onShowEnd);
		}

		public bool WindowOpened()
		{
			return windowObject != null && windowObject.gameObject.activeSelf;
		}
	}
}
