/*
 * Coordinates a set of UI menus and pop-ups. Menus open and close one transition at a time, and
 * pop-ups are shown one at a time by priority. Init must run first: it registers scene and
 * prefab-spawned menus and pop-ups by id, records those that start open, and queues pop-ups that
 * start open. Open and close requests pass through Push into a last-in-first-out stack.
 * ProcessQueuedActions starts at most one transition and waits for OnMenuOpen or OnMenuClose
 * before starting the next, while OnPopupClose advances the separate pop-up queue. The events
 * report when either system becomes busy or idle.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace SolvoTix
{
	public abstract class CMenuManager : CExtendedMonoBehaviour
	{
		public abstract int GetBaseMenuId();

		[SerializeField]
		[Tooltip("Pole všech menu, které se mají načíst - Záleží na pořadí - pokud je nejake menu defaultně zapnuté, tak jeho order bude zavysli na orderu v tomhle poli.")]
		private CMenuBase[] menus;
		[SerializeField]
		[Tooltip("Pole všech menu, které se mají načíst z prefabu.")]
		private CMenuBase[] menusPrefabs;
		[SerializeField]
		[Tooltip("Pole všech popup menu, která jsou ve scéně.")]
		private CMenuPopup[] popups;
		[SerializeField]
		[Tooltip("Pole všech popup menu, které se mají načíst z prefabu.")]
		private CMenuPopup[] popupPrefabs;
		/// <summary>
		/// Keyed by GetMenuId; Init uses Add, so two menus with the same id throw during Init.
		/// </summary>
		protected Dictionary<int, CMenuBase> menusDb = new Dictionary<int, CMenuBase>(new IntDictionaryComparer());
		private Dictionary<int, CMenuPopup> popupsDb = new Dictionary<int, CMenuPopup>(new IntDictionaryComparer());
		/// <summary>
		/// Menus whose opening has finished, in completion order; the last entry is treated as the
		/// current menu by GetActualMenu and CloseCurrentMenu.
		/// </summary>
		protected List<CMenuBase> openedMenus = new List<CMenuBase>();
		/// <summary>
		/// One queued request: open or close, whether to animate, and the target menu.
		/// </summary>
		public class CMenuAction
		{
			public bool DoOpen;
			public bool PlayAnim;
			public CMenuBase Menu;

			public CMenuAction(bool pDoOpen, bool pPlayAnim, CMenuBase pMenu)
			{
				this.DoOpen = pDoOpen;
				this.PlayAnim = pPlayAnim;
				this.Menu = pMenu;
			}
		}
		public class PriorityComparer : IComparer<CMenuPopup>
		{
			/// <summary>
			/// Sorts higher Priority first; pX is placed before pY only when its priority is
			/// strictly greater.
			/// </summary>
			public int Compare(CMenuPopup pX, CMenuPopup pY)
			{
				if (pX.Priority > pY.Priority)
					return -1;
				else
					return 1;
			}
		}
		/// <summary>
		/// A stack, so the most recently pushed request is handled first, e.g. close A then open B,
		/// pushed while another transition runs, opens B before closing A.
		/// </summary>
		private Stack<CMenuAction> queuedActions = new Stack<CMenuAction>();
		private List<CMenuPopup> queuedPopups = new List<CMenuPopup>();
		/// <summary>
		/// The one menu action whose transition is running; null means a new action may start.
		/// </summary>
		private CMenuAction currentProcessingMenu;
		/// <summary>
		/// The pop-up currently shown; it is removed from queuedPopups once shown.
		/// </summary>
		private CMenuPopup currentProcessingPopup;
		protected bool isInited;
		/// <summary>
		/// Lets onFirstMenuOpend fire once until the all-closed branch of ProcessQueuedActions
		/// clears it.
		/// </summary>
		protected bool isPaused;

		private event Action onAllMenusClosed;
		/// <summary>
		/// Subscribes without a lock: the combined delegate is swapped in only if the field still
		/// holds the value read, otherwise the loop retries with the newer value. The other three
		/// events follow the same pattern.
		/// </summary>
		public event Action OnAllMenusClosed {
			add {
				Action action;
				Action comparand = this.onAllMenusClosed;
				do {
					action = comparand;
					comparand = Interlocked.CompareExchange<Action>(ref this.onAllMenusClosed, (Action)Delegate.Combine(action, value), comparand);
				} while (comparand != action);
			}
			remove {
				Action action;
				Action comparand = this.onAllMenusClosed;
				do {
					action = comparand;
					comparand = Interlocked.CompareExchange<Action>(ref this.onAllMenusClosed, (Action)Delegate.Remove(action, value), comparand);
				} while (comparand != action);
			}
		}
		private event Action onFirstMenuOpend;
		public event Action OnFirstMenuOpend {
			add {
				Action action;
				Action comparand = this.onFirstMenuOpend;
				do {
					action = comparand;
					comparand = Interlocked.CompareExchange<Action>(ref this.onFirstMenuOpend, (Action)Delegate.Combine(action, value), comparand);
				} while (comparand != action);
			}
			remove {
				Action action;
				Action comparand = this.onFirstMenuOpend;
				do {
					action = comparand;
					comparand = Interlocked.CompareExchange<Action>(ref this.onFirstMenuOpend, (Action)Delegate.Remove(action, value), comparand);
				} while (comparand != action);
			}
		}
		private event Action onAllPopupsClosed;
		public event Action OnAllPopupsClosed {
			add {
				Action action;
				Action comparand = this.onAllPopupsClosed;
				do {
					action = comparand;
					comparand = Interlocked.CompareExchange<Action>(ref this.onAllPopupsClosed, (Action)Delegate.Combine(action, value), comparand);
				} while (comparand != action);
			}
			remove {
				Action action;
				Action comparand = this.onAllPopupsClosed;
				do {
					action = comparand;
					comparand = Interlocked.CompareExchange<Action>(ref this.onAllPopupsClosed, (Action)Delegate.Remove(action, value), comparand);
				} while (comparand != action);
			}
		}

		private event Action onFirstPopupsOpen;
		public event Action OnFirstPopupsOpen {
			add {
				Action action;
				Action comparand = this.onFirstPopupsOpen;
				do {
					action = comparand;
					comparand = Interlocked.CompareExchange<Action>(ref this.onFirstPopupsOpen, (Action)Delegate.Combine(action, value), comparand);
				} while (comparand != action);
			}
			remove {
				Action action;
				Action comparand = this.onFirstPopupsOpen;
				do {
					action = comparand;
					comparand = Interlocked.CompareExchange<Action>(ref this.onFirstPopupsOpen, (Action)Delegate.Remove(action, value), comparand);
				} while (comparand != action);
			}
		}

		public bool IsActive
		{
			get
			{
				// True while any menu is open or a menu transition is still running.
				return this.openedMenus.Count > 0 || this.currentProcessingMenu != null;
			}
		}

		public bool IsPopupsActive
		{
			get
			{
				return this.queuedPopups.Count > 0 || this.currentProcessingPopup != null;
			}
		}
		public virtual void Init()
		{
			// Repeated calls do nothing, so menus are never spawned or registered twice.
			if (this.isInited)
			{
				return;
			}
			this.isInited = true;
			for (int a = 0; a < this.menusPrefabs.Length; ++a)
			{
				if (this.menusPrefabs[a] == null)
				{
					CDebug.LogError(string.Format("Polozka {0} v prefabs menumanageru není vyplněná !", a));
					continue;
				}
				
				// Prefab menus are spawned and registered before scene menus, so default-open
				// prefab menus come first in openedMenus.
				CMenuBase spawnedMenu = CMenuBase.Instantiate<CMenuBase>(this.menusPrefabs[a], trans, false);
				// The anchored position is copied from the prefab onto the spawned copy.
				spawnedMenu.GetComponent<RectTransform>().anchoredPosition = this.menusPrefabs[a].GetComponent<RectTransform>().anchoredPosition;
				this.menusDb.Add(spawnedMenu.GetMenuId(), spawnedMenu);
				// A true result marks a menu that starts open; it is recorded as opened without
				// going through the action queue.
				if (spawnedMenu.Init(this))
				{
					this.openedMenus.Add(spawnedMenu);
				}
			}

			for (int a = 0; a < this.menus.Length; ++a)
			{
				if (this.menus[a] == null)
				{
					CDebug.LogError(string.Format("Polozka {0} v menumanageru není vyplněná !", a));
					continue;
				}
				this.menusDb.Add(this.menus[a].GetMenuId(), this.menus[a]);
				// Init returns a menu object here; the Unity object truth test adds it only when
				// it is non-null and not destroyed.
				CMenuBase menu = this.menus[a].Init(this);
				if (menu)
				{
					this.openedMenus.Add(menu);
				}
			}

			for (int a = 0; a < this.popupPrefabs.Length; ++a)
			{
				if (this.popupPrefabs[a] == null)
				{
					CDebug.LogError(string.Format("Polozka {0} v popups menumanageru není vyplněná !", a));
					continue;
				}

				CMenuPopup spawnedPopup = CMenuBase.Instantiate<CMenuPopup>(this.popupPrefabs[a], trans, false);
				spawnedPopup.GetComponent<RectTransform>().anchoredPosition = this.popupPrefabs[a].GetComponent<RectTransform>().anchoredPosition;
				this.popupsDb.Add(spawnedPopup.GetMenuId(), spawnedPopup);
				// Pop-ups that start open are queued.
				if (spawnedPopup.Init(this))
				{
					this.queuedPopups.Add(spawnedPopup);
				}
			}

			for (int a = 0; a < this.popups.Length; ++a)
			{
				if (this.popups[a] == null)
				{
					CDebug.LogError(string.Format("Polozka popups {0} v menumanageru není vyplněná !", a));
					continue;
				}
				this.popupsDb.Add(this.popups[a].GetMenuId(), this.popups[a]);
				if (this.popups[a].Init(this))
				{
					this.queuedPopups.Add(this.popups[a]);
				}
			}
			// Shows the highest-priority pop-up that started open, or raises onAllPopupsClosed
			// when none did.
			this.ProcessQueuedPopups(true);
		}

		public CMenuBase OpenMenu(int pId, bool pCloseCurrent = true, bool pPlayAnim = true)
		{
			CMenuBase openingMenu = this.GetMenu(pId);
			if (openingMenu == null)
			{
				return null;
			}

			if (pCloseCurrent)
			{
				// Queues a close of the current menu before the open, e.g. with A open, A starts
				// closing, B is pushed, and B then opens when A reports OnMenuClose.
				CloseCurrentMenu();
			}

			if (!this.CanOpenMenu(openingMenu))
			{
				// An already opening or opened menu is returned without queuing another open.
				return openingMenu;
			}

			this.Push(new CMenuAction(true, pPlayAnim, openingMenu));

			// Analytics is reported even if OnBeforeActivate later refuses the open inside Push.
			this.SetScreenGoogleAnalytics(openingMenu.GetMenuString());

			return openingMenu;
		}

		public bool IsMenuActive(int pId)
		{
			CMenuBase menu = GetMenu(pId);
			return menu != null && menu.IsActive;
		}

		public CMenuBase CloseMenu(int pId, bool pPlayAnim = true)
		{
			CMenuBase closingMenu;

			if (!this.menusDb.TryGetValue(pId, out closingMenu))
			{
				Debug.LogError(string.Format("Menu s id {0} nebylo nalezeno v databázi", pId));
				return null;
			}

			// Only an opening or opened menu can be closed; otherwise the menu is returned and
			// nothing is queued.
			if (!this.CanCloseMenu(closingMenu))
			{
				return closingMenu;
			}

			this.Push(new CMenuAction(false, pPlayAnim, closingMenu));
			return closingMenu;
		}

		public void CloseAll(bool pPlayAnim = true)
		{
			// Pending actions are dropped, so only the new close requests remain queued.
			this.queuedActions.Clear();
			for (int a = 0; a < this.openedMenus.Count; ++a)
			{
				if (this.openedMenus[a].MenuState != CMenuBase.EMenuState.Closing)
					this.Push(new CMenuAction(false, pPlayAnim, this.openedMenus[a]));
			}
		}

		public void OnMenuClose(CMenuBase pMenu, bool pOpeningInterupted)
		{
			// Called when a menu finishes closing; clearing currentProcessingMenu lets the next
			// queued action start.
			this.openedMenus.Remove(pMenu);
			this.currentProcessingMenu = null;
			this.ProcessQueuedActions();
		}

		public void OnPopupClose(CMenuBase pMenu)
		{
			// Clearing the shown pop-up lets ProcessQueuedPopups show the next one by priority,
			// using animation.
			this.currentProcessingPopup = null;
			this.ProcessQueuedPopups();
		}

		public void OnMenuOpen(CMenuBase pMenu)
		{
			this.openedMenus.Add(pMenu);
			this.currentProcessingMenu = null;
			this.ProcessQueuedActions();
		}

		public void CloseCurrentMenu()
		{
			if (this.currentProcessingPopup != null && this.currentProcessingPopup.AllowCloseCurrentMenu)
			{
				// Cleared first: a pop-up without animation closes at once and the next one is shown.
				CMenuPopup popup = this.currentProcessingPopup;
				this.currentProcessingPopup = null;
				popup.OnBeforeDeactivate();
				popup.DisableMenu(true);
			}
			else if (this.currentProcessingMenu != null && this.currentProcessingMenu.Menu.AllowCloseCurrentMenu)
			{
				// The menu of a running action is targeted; if that action is itself a close,
				// CanCloseMenu rejects the repeat.
				CMenuBase menu = this.currentProcessingMenu.Menu;
				this.CloseMenu(menu.GetMenuId());
			}

			else if (this.openedMenus.Count > 0)
			{
				// Falls back to the most recently opened menu, closing it only if it allows this.
				CMenuBase menu = this.openedMenus[this.openedMenus.Count - 1];
				if (menu.AllowCloseCurrentMenu)
				{
					this.CloseMenu(menu.GetMenuId());
				}
			}
		}

		public CMenuPopup OpenPopup(int pPopupId, bool pRepeatPopup = false, bool pPlayAnim = true)
		{
			CMenuPopup popup;

			if (!popupsDb.TryGetValue(pPopupId, out popup))
			{
				Debug.LogError(string.Format("Popup s id {0} nebyl nalezen v databázi", pPopupId));
				return null;
			}

			// Unless pRepeatPopup is set, a pop-up already waiting or shown is not queued again
			// and null is returned.
			if (!pRepeatPopup && (queuedPopups.Contains(popup) || currentProcessingPopup == popup))
			{
				return null;
			}

			queuedPopups.Add(popup);
			// pPlayAnim applies to whichever pop-up is shown next, which may be a higher-priority
			// one, and has no effect if a pop-up is already shown.
			ProcessQueuedPopups(pPlayAnim);
			return popup;
		}

		public CMenuBase GetMenu(int pId)
		{
			CMenuBase menu;

			if (!this.menusDb.TryGetValue(pId, out menu))
			{
				Debug.LogError(string.Format("Menu s id {0} nebylo nalezeno v databázi", pId));
				// An empty database suggests Init was never called or no menus were assigned.
				if (menusDb.Count == 0)
				{
					Debug.LogError(string.Format("Zaroven menuDB je prazdne. Bud na menumamangeru nejsou zadne reference na menu a nebo jsi zapomnel provolat Init() u menumanageru."));
				}
			}

			// Null when the id is unknown.
			return menu;
		}

		Action<string> screenGoogleAnalyticsMenuAction;

		public void SetGoogleAnalytics(Action<string> pAction)
		{
			// Replaces any earlier callback; null stops analytics reporting.
			this.screenGoogleAnalyticsMenuAction = pAction;
		}

		public CMenuBase GetActualMenu()
		{
			if (openedMenus.Count < 1)
				return null;
			return openedMenus[openedMenus.Count - 1];
		}

		public CMenuBase GetActualPopUp()
		{
			if (currentProcessingPopup == null)
				return null;
			return currentProcessingPopup;
		}

		private bool CanCloseMenu(CMenuBase pMenu)
		{
			return pMenu.MenuState == CMenuBase.EMenuState.Opening || pMenu.MenuState == CMenuBase.EMenuState.Opened;
		}

		private bool CanOpenMenu(CMenuBase pMenu)
		{
			return pMenu.MenuState == CMenuBase.EMenuState.Closing || pMenu.MenuState == CMenuBase.EMenuState.Closed;
		}

		private void SetScreenGoogleAnalytics(string pMenu)
		{
			if (this.screenGoogleAnalyticsMenuAction != null)
				this.screenGoogleAnalyticsMenuAction.Invoke(pMenu);
		}

		private void Push(CMenuAction pMenu)
		{
			// The before-hook can refuse the action, in which case it is not queued, but the queue
			// is still processed.
			bool canDoAction = pMenu.DoOpen ? pMenu.Menu.OnBeforeActivate() : pMenu.Menu.OnBeforeDeactivate();

			if (canDoAction)
			{
				this.queuedActions.Push(pMenu);
			}

			this.ProcessQueuedActions();
		}

		private void ProcessQueuedActions()
		{
			// Discards stale entries from the top: an open for a menu already opening or opened,
			// or a close for one already closing or closed.
			while (this.queuedActions.Count > 0)
			{
				CMenuAction item = this.queuedActions.Peek();

				if (item.DoOpen)
				{
					if (this.CanOpenMenu(item.Menu))
					{
						break;
					}
					else
					{
						this.queuedActions.Pop();
					}
				}
				else
				{
					if (this.CanCloseMenu(item.Menu))
					{
						break;
					}
					else
					{
						this.queuedActions.Pop();
					}
				}
			}

			// Only one transition runs at a time; further actions wait for OnMenuOpen or
			// OnMenuClose.
			if (this.queuedActions.Count > 0 && this.currentProcessingMenu == null)
			{
				this.currentProcessingMenu = this.queuedActions.Pop();

				// Fires when the last queued action starts, for opens and closes alike, and only
				// while isPaused is false.
				if (this.queuedActions.Count == 0)
				{
					if (this.onFirstMenuOpend != null)
					{
						if (!this.isPaused)
						{
							this.onFirstMenuOpend();
							this.isPaused = true;
						}
					}
				}

				this.ExecuteAction(this.currentProcessingMenu);
			}
			else if (this.queuedActions.Count == 0 && currentProcessingMenu == null && this.openedMenus.Count == 0)
			{
				// isPaused is reset only when a subscriber exists, so onFirstMenuOpend can fire
				// again after everything closes.
				if (this.onAllMenusClosed != null)
				{
					this.isPaused = false;
					this.onAllMenusClosed();
				}
			}
			else if (this.queuedActions.Count > 0 && !this.currentProcessingMenu.DoOpen)
			{
				// Reached only while a close is running; the next queued menu gets
				// TryExecuteOnBeforeOpen before that close finishes.
				CMenuAction queuedAction = this.queuedActions.Peek();
				queuedAction.Menu.TryExecuteOnBeforeOpen();
			}
		}

		private void ProcessQueuedPopups(bool pPlayAnim = true)
		{
			if (this.queuedPopups.Count > 0 && this.currentProcessingPopup == null)
			{
				// onFirstPopupsOpen fires whenever exactly one pop-up is waiting and none is
				// shown.
				if (this.queuedPopups.Count == 1)
				{
					if (this.onFirstPopupsOpen != null)
						this.onFirstPopupsOpen();
				}

				// Sorted on every call, so a pop-up added later with higher priority is shown
				// before older ones.
				this.queuedPopups.Sort(new PriorityComparer());
				this.currentProcessingPopup = this.queuedPopups[0];
				// The return value of OnBeforeActivate is ignored, so a pop-up cannot refuse to
				// show here.
				this.currentProcessingPopup.OnBeforeActivate();
				this.currentProcessingPopup.EnableMenu(pPlayAnim);
				this.queuedPopups.RemoveAt(0);
			}
			else if (this.queuedPopups.Count == 0)
			{
				// Also fires from Init when no pop-up starts open.
				if (this.onAllPopupsClosed != null)
				{
					this.onAllPopupsClosed();
				}
			}
		}

		private void ExecuteAction(CMenuAction pMenuAction)
		{
			// Only starts the transition; the menu is finished with once OnMenuOpen or OnMenuClose
			// clears currentProcessingMenu.
			if (pMenuAction.DoOpen)
			{
				pMenuAction.Menu.EnableMenu(pMenuAction.PlayAnim);
			}
			else
			{
				pMenuAction.Menu.DisableMenu(pMenuAction.PlayAnim);
			}
		}
	}
}
