/*
 * A base for bonus-game windows built on Window. On Awake it finds the machine by tag and, when
 * the game came from the daily bonus, sets the bet to the daily-bonus bet; it wires its close
 * button while enabled, and when hidden it clears the daily-bonus flag. Subclasses hook
 * OnShowDone, InitWinValues and Start, and use the helpers to show or hide the slots and frame,
 * show a win and credit it.
 */
using System;
using UnityEngine;

namespace RenteNix
{
	// A bonus game's window over the machine: hides and shows the machine's slots and frame, shows
	// the win and credits it. A daily-bonus game plays at the daily bonus bet.
	public class WindowGame : Window
	{
		[Space(10)]
		public string gameName;
		public GameObject slots;
		public GameObject machineFrame;
		public tk2dUIItem clsButton;
		public tk2dTextMesh totalWinText;
		public InfoPanel infoPanel;
		public WinBonusEffect winBonusEffect;
		public float winBonusTime = 2f;

		protected BonusGameInfo bgi;
		protected Machine machine;

		public override void Awake()
		{
			base.Awake();
			machine = Utils.FindComponentByObjectTag<Machine>("machine");
			if (GameManagerStatics.dailyBonusLoadBonusGame)
				gm.ActualBet = (int)GameManagerStatics.dailyBonusBet;
		}

		public virtual void Start()
		{
		}

		public override void OnEnable()
		{
			base.OnEnable();
			// Adding in OnEnable and removing in OnDisable keeps one handler per enable; without
			// the removal, each re-enable would add another call to HideWindow.
			if (clsButton)
				clsButton.OnClick += HideWindow;
		}

		public override void OnDisable()
		{
			base.OnDisable();
			if (clsButton)
				clsButton.OnClick -= HideWindow;
		}

		public override void OnShowWindowEnd()
		{
			base.OnShowWindowEnd();
			OnShowDone();
		}

		public virtual void OnShowDone()
		{
		}

		protected virtual void InitWinValues()
		{
		}

		public override void OnWindowHidden()
		{
			base.OnWindowHidden();
			// Cleared only once the window is fully hidden, so the flag holds for the whole game.
			GameManagerStatics.dailyBonusLoadBonusGame = false;
		}

		public void ShowSlots(bool show, Action OnEnd, int delay = 0)
		{
			if (slots)
				slots.SetActive(show);
			if (OnEnd != null)
				LeanTween.delayedCall(delay, OnEnd);
		}

		public void ShowMachine(bool show, bool animate, bool instant, Action OnEnd)
		{
			if (machineFrame)
				machineFrame.SetActive(show);
			// OnEnd runs at once, right after the frame is switched.
			if (OnEnd != null)
				OnEnd();
		}

		public void ShowCloseButton(bool show = true)
		{
			// Unlike the other helpers, this one does not check for a missing button.
			clsButton.gameObject.SetActive(show);
			clsButton.enabled = show;
		}

		public void CheckShowActualWin(long win)
		{
			if (totalWinText)
				totalWinText.text = Utils.GetNumber(win, 9);
		}

		// Tournament wins go to the tournament's credits.
		public void CheckAddCredits(long win)
		{
			if (gm.TournamentMode)
				GameManagerStatics.tournamentCredits += win;
			else
				gm.ActualCredits += win;
		}
	}
}
