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
		private Windows windowsRef;

		// Off while a subclass moves the window itself.
		protected bool useBaseMovement = true;

		// The scene's windows: those set in the inspector, else the object tagged "windows".
		public Windows windows
		{
			set { windowsRef = value; }
			get
			{
				if (windowsRef == null)
				{
					GameObject go = GameObject.FindGameObjectWithTag("windows");
					windowsRef = go ? go.GetComponent<Windows>() : null;
				}
				return windowsRef;
			}
		}

		// The machine of the game scene; null on the home screen.
		public Machine machine { get { return machineRef != null ? machineRef : Utils.FindComponentByObjectTag<Machine>("machine"); } set { machineRef = value; } }
		private Machine machineRef;
		private bool hiding;

		public event Action OnStartWindowHideAction;

		[Header("Facebook")]
		public bool facebookIntegration;
		public FCB fcb;
		public tk2dUIItem fcbLoginButton;
		public tk2dUIItem fcbLogoutButton;
		public tk2dTextMesh fcbPlayerName;
		public tk2dSpriteFromTexture fcbPicture;
		public GameObject fcbGuestPicture;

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

		public virtual void OnBecameVisible()
		{
		}

		public virtual void FCBLogin()
		{
			fcb.Login();
		}

		public virtual void FCBLogout()
		{
			fcb.Logout();
		}

		public virtual void FCBOnSessionOpenedEvent()
		{
		}

		// A failed login lets the player try again.
		public virtual void FCBOnLoginFailedEvent(Prime31.P31Error error)
		{
			if (fcbLoginButton)
				fcbLoginButton.enabled = true;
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
				hiding = true;
				OnStartWindowHide();
				if (!useBaseMovement)
					return;
				if (OnStartWindowHideAction != null)
					OnStartWindowHideAction();
				LeanTween.scale(gameObject, Vector3.zero, animationTime).setOnComplete(() =>
				{
					OnHideWindowEnd();
					OnWindowHidden();
					gameObject.SetActive(false);
					hiding = false;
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

		// Shows the Facebook part for the player: login to a guest, logout and the name otherwise.
		protected void Init()
		{
			if (fcbLoginButton)
				fcbLoginButton.gameObject.SetActive(gm.PlayerIsGuest);
			if (fcbLogoutButton)
				fcbLogoutButton.gameObject.SetActive(!gm.PlayerIsGuest);
			if (fcbPlayerName)
				fcbPlayerName.text = gm.DisplayPlayerName;
		}

		// Hides the window unless it is already on its way out.
		public void WannaHideWindow()
		{
			if (!hiding)
				HideWindow();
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
		public VideoRewardWindow videoRewardBooster;
		public QuestsMenuWindow questsMenu;
		public QuestBubbleSimple questBubble;
		public EnterNameWindow enterName;
		public TournamentWinWindow tournamentWinWindow;
		public QuestInfoWindow questInfoWindow;
		public MachineInfoWindow machineInfo;

		public Window windowObject { get; private set; }

		public Window GetWindowReferenceObject(WindowType type)
		{
			switch (type)
			{
				case WindowType.dialog:
					return dialog;
				case WindowType.videoRewardBooster:
					return videoRewardBooster;
				case WindowType.questsMenu:
					return questsMenu;
				case WindowType.questBubble:
					return questBubble;
				case WindowType.enterName:
					return enterName;
				case WindowType.tournamentWinWindow:
					return tournamentWinWindow;
				case WindowType.machineInfo:
					return machineInfo;
			}
			return null;
		}

		public void ShowWindow(WindowType type, Action onShowEnd = null, Action onHideEnd = null, GameObject from = null)
		{
			Window w = GetWindowReferenceObject(type);
			if (w == null)
				return;
			windowObject = w;
			w.ShowWindow(true, onShowEnd);
		}

		public string GetSceneMode()
		{
			return GameManagerStatics.sceneMode.ToString();
		}

		public bool WindowOpened()
		{
			return windowObject != null && windowObject.gameObject.activeSelf;
		}

		public bool WindowOpenedAndActive()
		{
			return WindowOpened() && windowObject.isActiveAndEnabled;
		}

		public string OpenedWindowName()
		{
			return WindowOpened() ? windowObject.name : null;
		}
	}
}
