/*
 * Runs a side panel that slides in from the right and shows the player's league standing, the
 * current machine's collection quest and its timed in-game quest. Start works out the panel's
 * resting x from two marker transforms, removes the camera anchor and deactivates the object.
 * WannaActive later re-enables it at a hidden offset before showing it. Init runs once per
 * instance: it loads the in-game quest, fills the labels and starts a countdown coroutine kept in
 * timeCoroutine. UpdateQuest redraws progress and, when the target is first reached, opens the
 * panel and plays the completion sequence; the quest methods stop when inGameQuest has been
 * cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolvoTix;
using Libs;
using Random = System.Random;
using CodeStage.AntiCheat.ObscuredTypes;

namespace RenteNix
{
	public partial class SideInfoWindow : MonoBehaviourGM
	{
		[Space(10)]
		public GameObject CFX_EffectPrefab;

		public tk2dUIItem claimButton;

		[Space(10)]
		public Windows windows;

		public Transform dummyRight;

		[Space(10)]
		public tk2dCameraAnchor anchor;

		public Transform depthMaskRight;

		[Space(10)]
		public tk2dUIItem button;

		public GameObject backButton;

		[Header("League Info")]
		public tk2dTextMesh leagueText;

		public tk2dTextMesh pointsText;

		public tk2dTextMesh positionText;

		public tk2dSprite positionTrend;

		public HTTP http;

		[Header("Collection Quest")]
		public tk2dSprite collIcon;

		public tk2dTextMesh questDescText;

		public tk2dTextMesh questInfoText;

		[Header("In-Game Quest")]
		public AlphaHelper inGameQuestAlpha;

		public tk2dSprite questSprite;

		public GameObject progressGroup;

		public tk2dTextMesh ingameQuestProgressText;

		public tk2dTextMesh ingameQuestTimer;

		public tk2dTextMesh ingameQuestTitle;

		public tk2dTextMesh coins;

		public tk2dSprite coin;

		private InGameQuest inGameQuest;

		public tk2dClippedSprite inGameQuestProgressBar;

		private float visibleX = -353f;

		/// <summary>
		/// Offset added to xStart when Start parks the panel.
		/// </summary>
		private float inVisibleX = -40f;

		/// <summary>
		/// Offset from xStart where WannaActive puts the panel just before showing it.
		/// </summary>
		private float hiddenX = 40f;

		private bool visible;

		/// <summary>
		/// Mirrors visible once a toggle finishes; QuestCompleted waits on it.
		/// </summary>
		private bool toggled;

		/// <summary>
		/// True only until Start destroys the anchor; afterwards the transform is moved directly.
		/// </summary>
		private bool camAnchorMode = true;

		private GameObject effect;

		/// <summary>
		/// Second particle instance, used while the first is still active.
		/// </summary>
		private GameObject effectBackup;

		private bool inited;

		/// <summary>
		/// The smaller of the two marker x values, used as the base for all panel offsets.
		/// </summary>
		private float xStart;

		private Coroutine timeCoroutine;

		private GestureDetector gestureDetector;

		public InGameQuest InGameQuest
		{
			get
			{
				return inGameQuest;
			}
		}

		// -- Messages --

		private void Start()
		{
			Assert.IsAssigned(dummyRight);
			Assert.IsAssigned(anchor);
			Assert.IsAssigned(depthMaskRight);
			Assert.IsAssigned(button);
			Assert.IsAssigned(backButton);

			Assert.IsAssigned(collIcon);
			Assert.IsAssigned(questDescText);
			Assert.IsAssigned(questInfoText);

			Assert.IsAssigned(inGameQuestAlpha);
			Assert.IsAssigned(leagueText);
			Assert.IsAssigned(pointsText);
			Assert.IsAssigned(positionText);
			Assert.IsAssigned(positionTrend);
			Assert.IsAssigned(http);
			Assert.IsAssigned(questSprite);
			Assert.IsAssigned(ingameQuestProgressText);
			Assert.IsAssigned(ingameQuestTimer);
			Assert.IsAssigned(ingameQuestTitle);
			Assert.IsAssigned(inGameQuestProgressBar);
			Assert.IsAssigned(coins);
			Assert.IsAssigned(coin);

			// Removing the anchor component stops it from positioning the panel, so the transform
			// can be set by hand from here on.
			Destroy(anchor);

			// Example: dummyRight at x 500 and depthMaskRight at 480 give xStart 480, so the panel
			// is parked at 440.
			xStart = dummyRight.position.x > depthMaskRight.localPosition.x ? depthMaskRight.localPosition.x : dummyRight.position.x;
			gameObject.SetLocalPositionX(xStart + inVisibleX);
			camAnchorMode = false;

			gameObject.Deactivate();
		}

		private void InitInGameQuest()
		{
			if (inGameQuest == null)
			{
				return;
			}
			ingameQuestTitle.text = CSingleton<CTranslation>.Instance.GetText("SideWindow.InGameQuest");
			// Progress is capped at the target. Value 120 against a target of 100 shows "100 /
			// 100".
			int value = inGameQuest.Value <= inGameQuest.GetEndValue() ? inGameQuest.Value : inGameQuest.GetEndValue();
			// process
			ingameQuestProgressText.text = Utils.GetNumber(value, 9) + " / " + Utils.GetNumber(inGameQuest.GetEndValue(), 9);
			// Fraction of the bar left unclipped. For example, 25 of 100 keeps the left quarter.
			float clip = Mathf.Clamp01((float)value / inGameQuest.GetEndValue());
			inGameQuestProgressBar.ClipRect = new Rect(0, 0, clip, 1);
			// symbol sprite
			switch (inGameQuest.QuestInfo.type)
			{
				case "SPINS":
					questSprite.SetSprite("btnSpin");
					questSprite.gameObject.SetActive(true);
					break;
				case "BONUS_GAMES":
					questSprite.SetSprite(gm.MachineCollectionData, "bonus" + gm.machine.AssetNumber);
					questSprite.gameObject.SetActive(true);
					break;
				case "SYMBOLS":
					char? s = inGameQuest.GetSymbol();
					if (s.HasValue)
					{
						questSprite.SetSprite(gm.MachineCollectionData, gm.machine.GetSpriteName(s.Value));
						questSprite.gameObject.SetActive(true);
					}
					break;
			}
			// bet
			coins.text = Utils.GetNumber(inGameQuest.QuestBet, 9);
			var bounds = coins.GetEstimatedMeshBoundsForString(coins.text);
			var coinPos = Vector3.zero;
			// Puts the coin to the left by mirroring the text's right edge and adding half the
			// coin width plus a 13-unit gap. Example: text max x 40 and coin width 30 give x =
			// -(40+15+13) = -68.
			coinPos.x = -(bounds.center.x + bounds.extents.x + coin.GetSpriteSize().x / 2f + 13);
			coinPos.y = coin.transform.localPosition.y;
			coinPos.z = coin.transform.localPosition.z;
			coin.transform.localPosition = coinPos;

			// A completion already shown replaces the countdown with the claim button.
			if (InGameQuest.Showed)
			{
				claimButton.gameObject.Activate();
				if (timeCoroutine != null)
				{
					StopCoroutine(timeCoroutine);
					timeCoroutine = null;
				}
				ingameQuestTimer.gameObject.Deactivate();
			}
		}

		private void Awake()
		{
			gestureDetector = CSingleton<GestureDetector>.Instance;
		}

		private void OnEnable()
		{
			gm.FontObserver.RegisterText(ingameQuestTitle);
			gm.FontObserver.RegisterText(ingameQuestTimer);
			gm.FontObserver.RegisterText(leagueText);
			gm.FontObserver.RegisterText(questDescText);

			// Handlers are added here and removed in OnDisable, so only an enabled panel reacts to
			// clicks and swipes.
			button.OnClick += ToggleWindow;
			gestureDetector.OnSwipe += OnSwipe;
			claimButton.OnClick += GoToQuestMenu;
		}

		void GoToQuestMenu()
		{
			// These statics only take effect at the next scene start, which then opens the quests
			// menu.
			GameManagerStatics.openWindowAtSceneStart = WindowType.questsMenu;
			GameManagerStatics.openWindowWithFlag = 1;
		}

		private void OnDisable()
		{
			// The GameManager may already be gone during teardown, so the font observer is reached
			// only while it exists.
			if (!CSingleton<GameManager>.IsNull)
			{
				gm.FontObserver.UnregisterText(ingameQuestTitle);
				gm.FontObserver.UnregisterText(ingameQuestTimer);
				gm.FontObserver.UnregisterText(leagueText);
				gm.FontObserver.UnregisterText(questDescText);
			}

			button.OnClick -= ToggleWindow;
			gestureDetector.OnSwipe -= OnSwipe;
			claimButton.OnClick -= GoToQuestMenu;
		}

		private void OnSwipe(GestureDetector.SwipeDirection dir, Vector2 startPos, float length)
		{
			// Swipes are ignored while any other window is open.
			if (windows.WindowOpened())
			{
				return;
			}
			switch (dir)
			{
				case GestureDetector.SwipeDirection.left:
					// With xStart 480, a left swipe opens the panel only if it starts at x ≥ 330,
					// and a right swipe closes it if it starts at x ≥ 130.
					if (!visible && startPos.x >= (xStart - 150))
					{
						ToggleWindow();
					}
					break;
				case GestureDetector.SwipeDirection.right:
					if (visible && startPos.x >= (xStart - 350f))
					{
						ToggleWindow();
					}
					break;
			}
		}

		private void Toggled()
		{
			// The back button and the toggled flag follow the new visibility, and the toggle
			// button is enabled again.
			backButton.SetActive(visible);
			button.enabled = true;
			if (visible)
			{
				toggled = true;
			}
			else
			{
				toggled = false;
			}
		}

		private void Init()
		{
			if (inited)
			{
				return;
			}
			inited = true;
			collIcon.SetSprite(gm.MachineCollectionData, "collect_mini" + gm.machineInfo.assetNum);
			// The quest is looked up by the machine's asset number. With none, the panel is dimmed
			// and its quest widgets are hidden.
			inGameQuest = gm.quests.inGameQuestManager.GetQuest(gm.machineInfo.assetNum);
			if (inGameQuest == null)
			{
				inGameQuestAlpha.SetAlpha(0.4f);
				questSprite.gameObject.SetActive(false);
				progressGroup.SetActive(false);
				ingameQuestTitle.text = CSingleton<CTranslation>.Instance.GetText("Sidewindow.NoInGameQuest");
				// When coins has a parent, the whole parent group is hidden.
				if (coins.transform.parent == null)
				{
					coins.gameObject.SetActive(false);
				}
				else
				{
					coins.transform.parent.gameObject.SetActive(false);
				}
			}
			else
			{
				InitInGameQuest();
			}
			Refresh();
			// Stops any earlier countdown so only one coroutine writes the timer.
			if (timeCoroutine != null)
			{
				StopCoroutine(timeCoroutine);
				timeCoroutine = null;
			}
			timeCoroutine = StartCoroutine(SetTime());
		}

		private IEnumerator SetTime()
		{
			// The first update is deferred to the end of the frame.
			yield return new WaitForEndOfFrame();
			if (inGameQuest == null)
			{
				yield break;
			}
			// The end time is read once, so later changes to the quest's EndTime are not picked
			// up.
			DateTime endTime = inGameQuest.EndTime;
			while (true)
			{
				if (inGameQuest == null)
				{
					yield break;
				}
				TimeSpan diff = endTime.Subtract(Utils.Now());
				// On expiry the quest is closed unless it is already done; either way the
				// countdown ends.
				if (diff.TotalSeconds <= 0)
				{
					if (!inGameQuest.IsDone())
					{
						CloseQuest();
					}
					yield break;
				}
				// Hours are the whole TotalHours, so a span over a day shows more than 24.
				ingameQuestTimer.text = string.Format("{0,2:00}:{1,2:00}:{2,2:00}", (int)diff.TotalHours, diff.Minutes, diff.Seconds);
				yield return new WaitForSeconds(1f);
			}
		}

		private void CloseQuest()
		{
			ingameQuestTimer.text = CSingleton<CTranslation>.Instance.GetText("InGameQuests.Closed");
			ingameQuestTimer.color = Color.black;
			gm.quests.inGameQuestManager.RemoveQuest(inGameQuest);
			// Clearing the field makes the countdown and the other quest methods stop.
			inGameQuest = null;
		}

		public void UpdateQuest()
		{
			if (inGameQuest == null)
			{
				return;
			}
			// StartCoroutine runs QuestCompleted up to its first yield, which sets Showed at once,
			// so later updates do not start it again.
			if (inGameQuest.Value >= inGameQuest.GetEndValue() && !inGameQuest.Showed)
			{
				ToggleIfInvisible();
				StartCoroutine(QuestCompleted());
			}
			int value = inGameQuest.Value <= inGameQuest.GetEndValue() ? inGameQuest.Value : inGameQuest.GetEndValue();
			// process
			ingameQuestProgressText.text = Utils.GetNumber(value, 9) + " / " + Utils.GetNumber(inGameQuest.GetEndValue(), 9);
			float clip = Mathf.Clamp01((float)value / inGameQuest.GetEndValue());
			inGameQuestProgressBar.ClipRect = new Rect(0, 0, clip, 1);

			// Spin quests emit particles on each progress update until completion is shown.
			if (inGameQuest.QuestInfo.type == "SPINS" && !inGameQuest.Showed)
			{
				ShowSpinParticles();
			}
		}

		/// <summary>
		/// At most two particle instances are created. When both are active, another call only
		/// re-activates the backup.
		/// </summary>
		private void ShowSpinParticles()
		{
			if (effect == null)
			{
				effect = Instantiate(CFX_EffectPrefab);
				effect.transform.parent = button.transform;
				effect.transform.localPosition = new Vector3(-10, 10, -0.1f);
				effect.name = "PARTICLES";
			}
			else
			{
				if (effect.activeSelf)
				{
					if (effectBackup == null)
					{
						effectBackup = Instantiate(CFX_EffectPrefab);
						effectBackup.transform.parent = button.transform;
						effectBackup.transform.localPosition = new Vector3(-10, 10, -0.1f);
						effectBackup.name = "PARTICLES_BACKUP";
					}
					else
					{
						effectBackup.Activate();
					}
				}
				else
				{
					effect.Activate();

				}
			}
		}

		private IEnumerator QuestCompleted()
		{
			inGameQuest.Showed = true;
			// If the panel is already open, the animation plays now. Otherwise the routine waits
			// frame by frame until Toggled reports it open.
			if (toggled)
			{
				// A punch scale on the quest sprite, then after 0.15 s the claim button appears
				// and the countdown is stopped and hidden.
				LeanTween.scale(questSprite.gameObject, new Vector3(0.5f, 0.5f, 1f), 0.6f).setEase(LeanTweenType.punch);
				yield return new WaitForSeconds(0.15f);
				claimButton.gameObject.Activate();
				if (timeCoroutine != null)
				{
					StopCoroutine(timeCoroutine);
					timeCoroutine = null;
				}
				ingameQuestTimer.gameObject.Deactivate();
			}
			else
			{
				while (!toggled)
				{
					yield return new WaitForEndOfFrame();
				}
				LeanTween.scale(questSprite.gameObject, new Vector3(0.5f, 0.5f, 1f), 0.6f).setEase(LeanTweenType.punch);
				yield return new WaitForSeconds(0.15f);
				claimButton.gameObject.Activate();
				if (timeCoroutine != null)
				{
					StopCoroutine(timeCoroutine);
					timeCoroutine = null;
				}
				ingameQuestTimer.gameObject.Deactivate();
			}
		}

		public Vector3 GetTargetPos()
		{
			return collIcon.transform.position;
		}

		public Vector3 GetSymbolPos()
		{
			// While the panel is visible this returns the quest sprite's world position; otherwise
			// it returns the toggle button's.
			if (visible)
			{
				return questSprite.transform.position;
			}
			else
			{
				return button.transform.position;
			}
		}

		public void ToggleIfInvisible()
		{
			if (visible)
			{
				return;
			}
			ToggleWindow();
		}

		private void OnShowActionEnd(object show)
		{
			backButton.Deactivate();
			button.enabled = true;
			// Anything but a boxed true counts as not shown, and only a shown panel refreshes
			// quest progress.
			bool shown = show is bool && (bool)show;
			if (InGameQuest != null)
			{
				if (shown)
				{
					UpdateQuest();
				}
			}
		}

		public void WannaActive()
		{
			if (gameObject.activeSelf)
			{
				return;
			}
			gameObject.Activate();
			// The anchor branch applies only if this runs before Start has removed the anchor.
			if (camAnchorMode)
			{
				anchor.SetOffsetX(hiddenX);
			}
			else
			{
				gameObject.SetLocalPositionX(xStart + hiddenX);
			}
			Show(true);
		}

		private void RefreshLeagueInfo()
		{
			// leagueText is nulled in OnDestroy, so no refresh happens after destruction.
			if (leagueText == null)
			{
				return;
			}
			leagueText.text = gm.league.ActualLeagueName;
			pointsText.text = Utils.GetNumber(gm.league.LeaguePoints, 9);
			positionText.text = gm.onlineInfo.LeaguePositionString;
			positionText.Commit();
			//check size
			float maxWidth = 100;
			var bounds = positionText.GetEstimatedMeshBoundsForString(positionText.text);
			// Shrinks in 10% steps down to 50%. Width 130 tries 0.9 (117), then 0.8 (104), then
			// 0.7 (91) and settles on 0.7. Text still too wide at 0.5 keeps 0.5.
			if (bounds.size.x > maxWidth)
			{
				float scale = 1;
				for (int i = 1; i <= 5; i++)
				{
					scale = 1 - i * 0.1f;
					if (bounds.size.x * scale <= maxWidth)
					{
						break;
					}
				}
				positionText.transform.localScale = new Vector3(scale, scale, 1);
			}
			else
			{
				positionText.transform.localScale = new Vector3(1, 1, 1);
			}
			// A positive diff picks one arrow sprite; zero or negative picks the other.
			if (gm.onlineInfo.LastLeaguePositionDiff > 0)
			{
				positionTrend.SetSprite("SipkaCervena");
			}
			else
			{
				positionTrend.SetSprite("SipkaZelena");
			}
			var trendPos = positionText.transform.position;
			// The arrow sits 12 units past the right edge of the text's rendered bounds, at the
			// same y and z.
			trendPos.x = positionText.GetComponent<Renderer>().bounds.max.x + 12;
			positionTrend.transform.position = trendPos;

			// The arrow is shown only when the text lacks "offline", and nothing here hides it
			// again.
			if (positionText.text.IndexOf("offline") == -1)
			{
				positionTrend.gameObject.Activate();
			}
		}

		public void Refresh()
		{
			var q = gm.quests.collectionQuests[gm.machineInfo.assetNum];
			string desc = q.description;
			desc = desc.Replace(" ", string.Empty);
			// The translation key is the description with spaces removed, so "Spin Reels" becomes
			// "Collection.SpinReels".
			questDescText.text = CSingleton<CTranslation>.Instance.GetText("Collection." + desc);
			questInfoText.text = Utils.GetNumber(q.collected, 9) + "/" + Utils.GetNumber(q.needed, 9);
			q = null;
		}

		public void WannaHide()
		{
			// Toggles only a panel that is active and currently visible.
			if (!gameObject.activeSelf)
			{
				return;
			}
			if (!visible)
			{
				return;
			}
			ToggleWindow();
		}

		// -- Destroy & Release --

		public override void OnDestroy()
		{
			// The base cleanup runs first, then references are dropped so destroyed objects are
			// not kept reachable.
			base.OnDestroy();
			windows = null;
			collIcon = null;
			leagueText = null;
			pointsText = null;
			positionText = null;
			gestureDetector = null;
		}
	}
}
