using System;
using UnityEngine;

namespace SolvoTix
{
	/// <summary>
	/// Kontrolér pro zobrazování ratovacího menu na zakladě času.
	/// </summary>
	public class CRateController : CEventController
	{
		#region public
		/// <summary>
		/// Cap on how often the rate menu may be shown; StartTimer refuses once the stored count
		/// reaches it.
		/// </summary>
		[HideInInspector] public int MaxMenuShow = 7;

		/// <summary>
		/// Je akténí přehrávač zastaven?
		/// </summary>
		public bool IsPaused;
		/// <summary>
		/// Název menu.
		/// </summary>
		public string RateMenuName = "RateMenu";

        public long RateMenuTime
        {
            get
            {
                return timeBetweenEvent;
            }
            set
            {
                timeBetweenEvent = value;
            }
        }
		#endregion

		#region private
		/// <summary>
		/// Akce spojená s menu
		/// </summary>
		private Action menuAction;
		/// <summary>
		/// Akce uživatele
		/// </summary>
		private Action userAction;

		private bool waitForMenuActionEnd;
		private string menuShownStringX = "CRateControllerRateMenuShown";
		private string rateTimeDataX = "CRateControllerRateTime";
		#endregion

		#region UnityFunctions
		protected override void Awake()
		{
			CAssert.AutoCheck(this);
			waitForMenuActionEnd = false;
			eventTimeData = rateTimeDataX;
			base.Awake();
		}

		protected void OnDestroy()
		{
			waitForMenuActionEnd = false;
		}
		#endregion

		/// <summary>
		/// Metody pro nastavení časovače.
		/// </summary>
		/// <param name="pMenuAction">Akce pro nastavení menu.</param>
		/// <param name="pUserCallback">Akce pro uživatele.</param>
		public bool StartTimer(Action pMenuAction,Action pUserCallback = null)
		{
			if (!IsPaused)
			{
				// The count is read from prefs here but only written when the timer fires, so a
				// timer started and never fired does not use up a showing.
				if (CPlayerPrefsX.GetInt(menuShownStringX,0) >= MaxMenuShow)
					return false;
				
				menuAction = pMenuAction;
				userAction = pUserCallback;
				StartEventTimer(delegate {
					// Counted before the menu action runs, so the showing is recorded even if the
					// action throws.
					CPlayerPrefsX.SetInt(menuShownStringX, CPlayerPrefsX.GetInt(menuShownStringX, 0) + 1);

					if (menuAction != null) {
						// Set so RestartTimer does nothing until OnMenuAction clears it; otherwise
						// a new countdown could start while the menu is still open.
						waitForMenuActionEnd = true;
						menuAction();
					} else
						CDebug.LogWarning("Nebyla nastavena zadna reakce menuManageru!");

					if (userAction != null)
						userAction();
						
				},true);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Call Backové akce pro MenuManager
		/// </summary>
		public void OnMenuAction()
		{
			waitForMenuActionEnd = false;
			RestartTimer ();
		}

		/// <summary>
		/// Spustí timer pro aktivaci Rate Menu.
		/// </summary>
		public void RestartTimer()
		{
			// Does nothing before the first StartTimer, since menuAction is still null then.
			if(menuAction != null && !IsRunning && !waitForMenuActionEnd)
			StartTimer(menuAction,userAction);
		}
	}
}
