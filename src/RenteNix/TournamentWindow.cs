/*
 * Drives the in-game tournament side panel. Start runs Init and then a coroutine that asks the
 * server for the player's position every secondsBetweenHits. RefreshUserInfo receives each answer
 * and updates the pool, position and player texts, the four-row neighbour list, the top three and
 * the prize list. Once the tournament completes, CheckShowWin and HasWin open TournamentWinWindow,
 * whose OK pays the prize and returns home. Non-forced polls wait through canHit for the previous
 * answer. In alpha mode the player list is drawn semi-transparent and is opened by a click, and
 * the More button slides the prize and top-three panels in and out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SolvoTix;

namespace RenteNix
{
	public partial class TournamentWindow : MonoBehaviourGM
	{
		[Space(10)]
		public Machine machine;
		public Windows windows;
		public GameController gameController;
		public CoinsMegaEffect coinsMegaEffect;
		public WinBonusEffect winBonusEffect;
		
		public AlphaHelper alphaHelper;
		public tk2dUIItem playersInfo;
		public Highlight playersIcon;
		public tk2dTextMesh numPlayers;

		[Space(10)]
		public tk2dTextMesh timeText;

		[Space(10)]
		public Transform dummyLeft;
		public Transform depthMaskLeft;
		
		[Space(10)]
		public GameObject prizeObject;
		public GameObject top3Object;
		public tk2dUIItem moreButton;
		public tk2dTextMesh moreText;
		public GameObject moreArrow;
		
		[Header("Prizes")]
		public DragObject prizeItems;
		public GameObject slide;
		public TournamentUserItem prizeItem;
		
		[Space(10)]
		public tk2dTextMesh prizePoolText;
		public tk2dTextMesh positionText;
		public tk2dTextMesh prizeText;
		public tk2dTextMesh playersText;

		[Space(10)]
		public AlphaHelper tournamentBonusGameClocks;
		public tk2dTextMesh tournamentBonusGameClocksText;
		bool wannaShowBonusClocks;

		/// <summary>
		/// Added to the computed left edge in Init. For example, edges of 100 and 80 give xStart =
		/// 80 - 224 = -144.
		/// </summary>
		float xOffset = -224f;
		
		float playersAlpha = 0.5f;
		/// <summary>
		/// Starts at 5 and is then replaced by the server's timeLimit on every answer.
		/// </summary>
		float secondsBetweenHits = 5f;
		bool  canHit = true;
		/// <summary>
		/// Shift applied to xStart to park the panel off-screen in WannaActive and Show(false).
		/// </summary>
		float xInvisibleOffset = -200f;
		
		float xStart;

		/// <summary>
		/// Local X targets used by ShowMore when the prize and top-three panels slide in and out.
		/// </summary>
		float allPrizesVisibleX = 457f;
		float allPrizesInvisibleX = -10f;
		
		float top3VisibleX = 480f;
		float top3InvisibleX = -10f;
		
		float yDf = 40f;        // y-diff between cells
		
		//these are the cells holding the prize how much will a user win.
		List<TournamentUserItem> prizeAddedItems = new List<TournamentUserItem>();
		
		/// <summary>
		/// Rows of the neighbour list; RefreshPlayers fills at most four of them and hides the
		/// rest.
		/// </summary>
		public List<TournamentUserItem> players = new List<TournamentUserItem>();
		
		[Header("Top 3")]
		[Space(10)]
		public List<TournamentUserItem> top3items = new List<TournamentUserItem>();
		
		/// <summary>
		/// Set only by MoreOrLessDone, after the slide tween ends, not when it starts.
		/// </summary>
		bool hasMore = false;
		/// <summary>
		/// True when the player list is fully shown; Init sets it from alphaMode.
		/// </summary>
		bool hasPlayers = false;
		
		bool alphaMode = false;
        
		/// <summary>
		/// Completion, prize and position are held in anti-cheat obscured types.
		/// </summary>
		private CodeStage.AntiCheat.ObscuredTypes.ObscuredBool TournamentComplete = false;
		private CodeStage.AntiCheat.ObscuredTypes.ObscuredLong TournamentWin = 0;
        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt TournamentPosition = 0;
        
		/// <summary>
		/// Ensures TOURNAMENT_START is logged once, on the first answer with a positive position.
		/// </summary>
		bool userActionSent = false;
		/// <summary>
		/// The players icon highlights only when the count exceeds the highest value seen so far.
		/// </summary>
		int lastPlayersNum = 1;
		
		bool inited = false;
		bool gameStarted = false;
		bool gameDone = false;
        
		private int remainingSecs;
		public bool TournamentDone { get { return TournamentComplete || gameDone; } }
		/// <summary>
		/// 1 when the list is fully visible, 0.5 when it is faded in alpha mode.
		/// </summary>
		public float WantedAlpha { get; private set; }
		public int RemainingSeconds { get { return remainingSecs; } }
		
		/// <summary>
		/// Passed to every poll; WannaHit(true) nulls it so later answers are ignored.
		/// </summary>
		Action<UserTournamentPositionInfo> onGetHitResult;
		UserTournamentPositionInfo userTournamentPositionInfo = null;
		
		void Awake()
		{
		    Libs.Assert.IsAssigned(machine);
			Libs.Assert.IsAssigned(windows);
			Libs.Assert.IsAssigned(coinsMegaEffect); coinsMegaEffect.Init("ScoreIcon", 2f);
			Libs.Assert.IsAssigned(gameController);
			Libs.Assert.IsAssigned(winBonusEffect);
			Libs.Assert.IsAssigned(alphaHelper);
			
			Libs.Assert.IsAssigned(playersInfo);
			Libs.Assert.IsAssigned(playersIcon);
			Libs.Assert.IsAssigned(numPlayers);

			Libs.Assert.IsAssigned(dummyLeft);
			Libs.Assert.IsAssigned(depthMaskLeft);
			
			Libs.Assert.IsAssigned(prizeObject);
			Libs.Assert.IsAssigned(top3Object);
			Libs.Assert.IsAssigned(prizeItems); 
			Libs.Assert.IsAssigned(slide); 
			Libs.Assert.IsAssigned(prizeItem);
			
			Libs.Assert.IsAssigned(moreButton);
			Libs.Assert.IsAssigned(moreText);
			Libs.Assert.IsAssigned(moreArrow);
			
			Libs.Assert.IsAssigned(prizePoolText);
			Libs.Assert.IsAssigned(positionText);
			Libs.Assert.IsAssigned(prizeText);
			Libs.Assert.IsAssigned(playersText);
			
			Libs.Assert.IsAssigned(tournamentBonusGameClocks);
			Libs.Assert.IsAssigned(tournamentBonusGameClocksText);
			
			// Both panels start hidden and parked at their invisible X, so the first ShowMore
			// slides them in.
			prizeObject.SetActive(false);
			top3Object.SetActive(false);
			
			prizeObject.SetLocalPositionX(allPrizesInvisibleX);
			top3Object.SetLocalPositionX(top3InvisibleX);
			
			TournamentComplete = false;
			TournamentWin = 0;
			TournamentPosition = 0;
			
			onGetHitResult = RefreshUserInfo;

			timeText.Deactivate();
			
			foreach(TournamentUserItem player in players)
			{
				player.gameObject.Deactivate();
			}		
			
			// A zero vector means the machine defines no clock position.
			wannaShowBonusClocks = gm.machine.TournamentClockPos != Vector3.zero;
			if (wannaShowBonusClocks)
				tournamentBonusGameClocks.transform.localPosition = gm.machine.TournamentClockPos;

			moreText.text = CTranslation.Instance.GetText("Base.More");
		}
		
		void Start()
		{
			Init();
			StartCoroutine(TournamentHit());
		}
		
		void OnEnable()
		{
			gm.FontObserver.RegisterText(moreText);
			gm.FontObserver.RegisterText(prizePoolText);
			gm.FontObserver.RegisterText(positionText);
			gm.FontObserver.RegisterText(playersText);
			gm.FontObserver.RegisterText(timeText);
			gm.FontObserver.RegisterText(prizeText);
			
			moreButton.OnClick += ShowMoreOrLess;
			// alphaMode is still false when OnEnable first runs before Start calls Init, so Init
			// subscribes then.
			if (alphaMode) playersInfo.OnClick += ShowPlayersAlpha;
			
			StartCoroutine(RefreshTime());
		}
		
		void OnDisable()
		{
			if (!CSingleton<GameManager>.IsNull)
			{
				gm.FontObserver.UnregisterText(moreText);
				gm.FontObserver.UnregisterText(prizePoolText);
				gm.FontObserver.UnregisterText(positionText);
				gm.FontObserver.UnregisterText(playersText);
				gm.FontObserver.UnregisterText(timeText);
				gm.FontObserver.UnregisterText(prizeText);
			}
			
			moreButton.OnClick -= ShowMoreOrLess;
			if (alphaMode) playersInfo.OnClick -= ShowPlayersAlpha;
			
			StopAllCoroutines();
		}
				
		//
		// my init, may not be now here, but also when running !
		//
		void Init()
		{
			// Init can be reached from both Start and WannaActive; only the first call does the
			// work.
			if (inited) return;
			inited = true;
			
			// Takes the smaller of the two X values as the left edge before adding xOffset.
			xStart = dummyLeft.position.x < depthMaskLeft.localPosition.x ? dummyLeft.position.x : depthMaskLeft.localPosition.x;
			xStart += xOffset;
			
			gameObject.SetLocalPositionX(xStart);

			// xp is that edge without the offset. Alpha mode is on when the edge lies left of
			// dummyLeft's world X.
			float xp = xStart - xOffset;            
            // When the un-offset start is left of dummyLeft, the player list is drawn
            // semi-transparent and opened by a click.
            alphaMode = xp < dummyLeft.position.x;

			WantedAlpha = !alphaMode ? 1f : 0.5f;

			if (alphaMode)
            {
                alphaHelper.SetAlpha(playersAlpha);
                // OnEnable ran before this first Init when the panel started active.
                if (isActiveAndEnabled) playersInfo.OnClick += ShowPlayersAlpha;
            }
            else
            {
                // Without alpha mode the list is always shown, so its click area is switched off.
                playersInfo.GetComponent<Collider>().enabled = false;
            }

			hasPlayers = !alphaMode;
		}

		IEnumerator TournamentHit()
		{
			// The first poll comes 2 seconds after Start; later polls wait secondsBetweenHits.
			yield return new WaitForSeconds(2f);

			while(true)
			{
				Hit();
				yield return new WaitForSeconds(secondsBetweenHits);				
			} // while
		}
		
		void Hit(bool force = false)
		{
			// force skips the canHit wait but never polls once the tournament is complete.
			if (!force && !canHit) return;
			if (TournamentComplete) return;
				
			canHit = false;			
			
			// The answer arrives through onGetHitResult. If WannaHit has nulled it,
			// RefreshUserInfo never runs and canHit stays false.
			StartCoroutine(Tournaments.Instance.HitForUserPosition(GameManagerStatics.tournamentId, onGetHitResult));
		}
		
		void ShowPlayersAlpha()
		{
			if (!alphaMode) return;
			// Clicks are ignored during autospin or a spin.
			if (machine.autoSpin) return;
			if (gm.isSpinning) return;
			
			ShowPlayers();
		}
		
		void ShowPlayers()
		{
			WantedAlpha = 1f;
			
			// The click target stays disabled during the fade; PlayersShowDone finalises the
			// state.
			playersInfo.enabled = false;
			
			if (!hasPlayers)
				alphaHelper.Show(playersAlpha, 1f, PlayersShowDone, 0.3f);
		}
		
		void HidePlayersAlpha()
		{
			if (!alphaMode) return;
			
			// alphaMode is true here, so this always yields 0.5.
			WantedAlpha = !alphaMode ? 1f : 0.5f;
			
			playersInfo.enabled = false;
			moreButton.enabled = false;
			
			alphaHelper.Hide(PlayersHideDone, 1f, playersAlpha, 0.3f);
		}
		
		public void WannaActive()
		{
			// Already active means nothing to do; otherwise the panel is placed off-screen and
			// Show(true) tweens it to xStart.
			if (gameObject.activeSelf) return;
			
			Init();
			gameObject.SetLocalPositionX(xStart + xInvisibleOffset);
			gameObject.Activate();
			Show(true);
		}
		
		public void WannaHideToAlpha()
		{
			if (!alphaMode) return;	
			// Fades only in alpha mode, with the More panels closed and the list currently shown.
			if (hasMore) return;
			if (!hasPlayers) return;
			
			HidePlayersAlpha();
		}
		
		public void WannaHide()
		{
			if (!hasPlayers) return;	
			
			// With the More panels open, they are closed first and the fade runs after ShowMore's
			// 0.6 s delayed call.
			if (hasMore)
				ShowMore(false, HidePlayersAlpha);
			else
				HidePlayersAlpha();
		}
		
		public void Show(bool show)
		{
			if (!gameObject.activeSelf) return;
			
			float x = show ? xStart : xStart + xInvisibleOffset;
			
			// Hiding the panel also slides the More panels out.
			if (!show && hasMore) ShowMore(false);
			
			LeanTween.moveLocalX(gameObject, x, 0.6f).setEase(LeanTweenType.easeInOutQuad);
		}
		
		void MoveToInvisible()
		{
		}
		
		void PlayersShowDone()
		{
			// Once fully faded in, the list counts as shown, More becomes usable, and the click
			// area stays off until PlayersHideDone.
			hasPlayers = true;
			moreButton.enabled = true;
			playersInfo.enabled = false;
			playersInfo.GetComponent<Collider>().enabled = false;
		}
		
		void PlayersHideDone()
		{
			hasPlayers = false;
			playersInfo.enabled = true;
			playersInfo.GetComponent<Collider>().enabled = true;
		}
		
		void RefreshUserInfo(UserTournamentPositionInfo posInfo)
		{
			// A failed poll lets the next one through.
			canHit = true;
			if (posInfo == null) return;

			userTournamentPositionInfo = posInfo;

			// The server sets the poll interval, cut to whole seconds, so 7.8 becomes 7.
			secondsBetweenHits = (int)posInfo.timeLimit;
			remainingSecs = posInfo.remaining;
			TournamentComplete = posInfo.tournamentComplete;
			
			if (TournamentComplete)
			{
				TournamentPosition = posInfo.endPosition;
				TournamentWin = posInfo.endPrize;
				// The coin effect appears only when there is a positive prize.
				if (TournamentWin > 0)
					coinsMegaEffect.gameObject.SetActive(true);

				// Opens the result flow; the texts and lists below are still refreshed from this
				// answer.
				CheckShowWin();				
			} // if
			
			if (!userActionSent && (int)posInfo.actPosition > 0)
			{
				UserActions.Instance.LogAction(
					UserActions.UserAction.TOURNAMENT_START,
					GameManagerStatics.tournamentId,
					GameManagerStatics.tournamentMachineId,
					GameManagerStatics.tournamentBuyInOriginal,
					gm.ActualCredits,
					remainingSecs,
					posInfo.actPosition
				);

				userActionSent = true;
			} // if
			
			prizePoolText.text = CTranslation.Instance.GetText("Tournaments.PrizePool")+": "+ Utils.GetNumberWithSign(posInfo.tournamentWin);
			
			positionText.text = CTranslation.Instance.GetText("Tournaments.MyPosition") +" "+ Utils.GetNumber((int)posInfo.actPosition);
			playersText.text = CTranslation.Instance.GetText("Tournaments.Players") +" "+ Utils.GetNumber(posInfo.userCount);
			
			if (posInfo.userCount > lastPlayersNum)
			{
				lastPlayersNum = posInfo.userCount;
				playersIcon.StartEffect(HighlightMode.highlight);
			}
			
			// Counts up to 99999 are shown in full, and larger ones in the abbreviated form.
			numPlayers.text = posInfo.userCount <= 99999 ? Utils.GetNumber(posInfo.userCount) : Utils.GetBigNumberText(posInfo.userCount);
			
			RefreshPlayers(posInfo);
			RefreshTop3Info(posInfo);
			RefreshPrizes(posInfo);
			
			canHit = true;
		}
		
		public void CheckShowWin()
		{
			// Does nothing until the server has reported completion.
			if (!(bool)TournamentComplete) return;
					
			if (TournamentWin > 0)
			{
				// The server answers through HasWin. The win stat and quest progress are counted
				// now, without waiting for that answer.
				StartCoroutine(Tournaments.Instance.HitForGetWin(GameManagerStatics.tournamentId, (int)TournamentPosition, (long)TournamentWin, HasWin));

                gm.globalStats.IncStat(GlobalStatsConstants.TOURNAMENT_WINS, 1);
                windows.questInfoWindow.CheckProgressValueToAdd(GlobalStatsConstants.TOURNAMENT_WINS);
			}
			else
			{
				// With no prize, the result window opens directly and reports success.
				HasWin(true);
			}
		}
		
		void HasWin(bool isOK)
		{
			Window winWindow = windows.GetWindowReferenceObject(WindowType.tournamentWinWindow);
			TournamentWinWindow winWindowComp = winWindow.GetComponent<TournamentWinWindow>();
			
			// A failed claim shows the error message and zeroes TournamentWin, so OK pays nothing.
			winWindowComp.InitWindow(userTournamentPositionInfo, DialogOKAction, !isOK);
			
			if (!isOK) TournamentWin = 0;
			
			windows.ShowWindow(WindowType.tournamentWinWindow);
		}
		
		void DialogOKAction()
		{
			// Credits the prize once, resets it and then leaves the tournament.
			if (TournamentWin > 0)
				gm.IncRealCredits(TournamentWin, true);
				
			TournamentWin = 0;			
			gameController.GoHome();
		}		
		
		void BonusGameWindowStartsToHide()
		{
			// Removes itself from the hide event, so each subscription fires once.
			if (windows.windowObject)
				windows.windowObject.OnStartWindowHideAction -= BonusGameWindowStartsToHide;
				
			tournamentBonusGameClocks.Hide(1f, 0.3f);
		}
		
		void MoreOrLessDone(object obj)
		{
			// obj is the bool given to setOnCompleteParam in ShowMore.
			bool more = (bool)obj;
			
			hasMore = more;
			
			// The panels are deactivated only after the slide-out has finished.
			if (!more) 
			{
				prizeObject.Deactivate();
				top3Object.Deactivate();
				
				moreText.text = CTranslation.Instance.GetText("Base.More");
			}
			else
			{
				moreText.text = CTranslation.Instance.GetText("Base.Less");
			}
			
			// The arrow is mirrored while the panels are open.
			moreArrow.transform.localScale = !more ? new Vector3(1, 1, 1) : new Vector3(-1, 1, 1);
			
			moreButton.enabled = true;
		}
		
		void ShowMore(bool show, Action onActionEnd = null)
		{
			if (show)
			{
				prizeObject.Activate();
				top3Object.Activate();
				
				// When the prize list scrolls (more than 11 rows), its scroll is reset before
				// sliding in.
				if (slide.activeSelf)
					InitSlide();
				
				LeanTween.moveLocalX(prizeObject, allPrizesVisibleX, 0.3f).setEase(LeanTweenType.easeInOutQuad);
				// This tween ends at 0.6 s (0.1 delay plus 0.5) and sets hasMore true. On close,
				// the top-three tween ends at 0.3 s while the prize tween runs to 0.6 s.
				LeanTween.moveLocalX(top3Object, top3VisibleX, 0.5f).setDelay(0.1f).setEase(LeanTweenType.easeInOutQuad).setOnCompleteParam(true).setOnComplete(MoreOrLessDone);
			}
			else
			{
				LeanTween.moveLocalX(prizeObject, allPrizesInvisibleX, 0.6f).setEase(LeanTweenType.easeInOutQuad);
				LeanTween.moveLocalX(top3Object, top3InvisibleX, 0.3f).setEase(LeanTweenType.easeInOutQuad).setOnCompleteParam(false).setOnComplete(MoreOrLessDone);	
			}
			
			// The 0.6 s delay matches the longest of the tweens above.
			if (onActionEnd != null)
				LeanTween.delayedCall(0.6f, onActionEnd);
		}
		
		void ShowMoreOrLess()
		{
			// Re-enabled in MoreOrLessDone once the tween completes.
			moreButton.enabled = false;
			
			ShowMore(!hasMore);
		}

		void RefreshPlayers(UserTournamentPositionInfo posInfo)
		{
			if (posInfo == null) return;
			
			List<TournamentUserInfo> showPlayers = new List<TournamentUserInfo>();

			int userUpLength = posInfo.usersUp.Count;
			int userDownLength = posInfo.usersDown.Count;
			int endPosition = (int)posInfo.actPosition;
			
			// Up to three rows above the player, or two when someone is below, so one row is left
			// for them.
			int max = userDownLength <= 0 ? 3 : 2;
			
			int upCount = Mathf.Min(max, userUpLength);
			
			int i;
			// Takes the last upCount entries of usersUp.
			for(i=userUpLength - upCount;i<userUpLength;i++)
				showPlayers.Add(posInfo.usersUp[i]);

			string fcbId = gm.FcbId;
			TournamentUserInfo myInfo = new TournamentUserInfo(gm.onlineInfo.UserId, fcbId, gm.DisplayPlayerName, (long)posInfo.actScore);
			
			showPlayers.Add(myInfo);

			int freeRows = 4 - showPlayers.Count;
			// Example: with 5 above and 4 below, max is 2 and upCount is 2, giving 2 above, the
			// player, and 1 below.
			int downCount = (freeRows > userDownLength) ? userDownLength : freeRows;

			for(i=0;i<downCount;i++)
				showPlayers.Add(posInfo.usersDown[i]);
			
			// The first row's rank is the player's position minus the rows above, so with position
			// 10 and 2 above, the ranks run 8, 9, 10, 11.
			int start = endPosition - upCount;
			
			for (i = 0; i<players.Count; i++, start++)
			{
				bool wannaActive = i <= showPlayers.Count - 1;
				
				players[i].gameObject.SetActive(wannaActive);
				
				if (!wannaActive) continue;
				
				TournamentUserInfo user = showPlayers[i];
				
				// The player's own row is found by reference and gets the "MyBg" background.
				players[i].Refresh(user.uid, user.fcbId, user.name, start, user.points, user != myInfo ? "playerBg" : "MyBg", false);
			}
			
			showPlayers.ClearItems();						
			showPlayers = null;
		}

		void RefreshTop3Info(UserTournamentPositionInfo posInfo)
		{
			if (posInfo == null) return;
			
			if (posInfo.top3Users.Count > 0)
			{
				for (var i = 0; i < posInfo.top3Users.Count; i++)
				{
					var user = posInfo.top3Users[i];
					
					top3items[i].Refresh(user.uid, user.fcbId, user.name, (i + 1), user.points, null, false);
				}
			}
		}
		
		void DestroyPrizeItems()
		{
			// Starts at 1 because index 0 is the template prizeItem, which is deactivated rather
			// than destroyed.
			for (int i=1;i<prizeAddedItems.Count;i++)
				Destroy(prizeAddedItems[i].gameObject);
			
			prizeAddedItems.ClearItems();
			prizeItem.gameObject.Deactivate();
		}
		
		void RefreshPrizes(UserTournamentPositionInfo posInfo)
		{
			if (posInfo == null) return;
			
			int prizeCount = posInfo.prizes.Count;
			
			if (prizeCount == 0)
            {
				DestroyPrizeItems();
				return;//if there are no prizes for this tournament
			}
			
			int place = 1;

			//this part is when some values for positions are chanquing(the price for one of the positions is refreshed)
			if (prizeCount == prizeAddedItems.Count)
			{
				for (int i=0;i<prizeCount;i++)
				{
					prizeAddedItems[i].Refresh(null, null, null, place, posInfo.prizes[i], null, false);
					place++;
				}				
			} // if
			else//check only if not added before
			{
				DestroyPrizeItems();
				
				float yStart = 150f;
				
				prizeItem.Refresh(null, null, null, place, posInfo.prizes[0], null, false);
				prizeAddedItems.Add(prizeItem);
				place++;
				
				for (int j=1;j<prizeCount;j++)
				{
					var item = Instantiate(prizeItem);
					
					item.Refresh(null, null, null, place, posInfo.prizes[j], null, false);
					item.transform.parent = prizeItem.transform.parent;
					// Clones stack down from the template at yDf spacing: j=1 at 110, j=2 at 70.
					item.transform.localPosition = new Vector3(0, yStart - j * yDf, 0);
					
					prizeAddedItems.Add(item);
					
					place++;
				}
				
				foreach(TournamentUserItem item in prizeAddedItems)
					item.Activate();						  
				
				// More than 11 prize rows turn on the drag slide.
				bool wannaSlide = prizeCount > 11;
				if (wannaSlide)
				{
					InitSlide();
					
					slide.Activate();
				}
				else
					slide.Deactivate();						
			}
			
			long prize = 0;

			int pos = (int)posInfo.actPosition;
			// Position 3 reads prizes[2]. Positions outside the paid places show a prize of 0.
			if (pos > 0 && (pos <= prizeCount))
			{
				prize = posInfo.prizes[pos - 1];
			}
			
			prizeText.text = CTranslation.Instance.GetText("Tournaments.MyPrize") +" "+ Utils.GetNumberWithSign(prize);			
		}

		void InitSlide()
		{
			foreach(TournamentUserItem item in prizeAddedItems)
				item.Activate();
			
			// Each drag update lets every row decide its own visibility through CheckActivation.
			prizeItems.OnUpdatePosition = UpdatePrizesItems;
			prizeItems.gameObject.SetLocalPositionY(0);
			
			prizeItems.InitPositionToMax();
			// Eleven rows fit, so the drag range is the rows past them, yDf each.
			prizeItems.InitDrag((prizeAddedItems.Count - 11) * yDf);
			
			UpdatePrizesItems(0);
		}
		
		void UpdatePrizesItems(float pc)
		{
			foreach(TournamentUserItem item in prizeAddedItems)
				item.CheckActivation();
		}
		
		public void WannaHit(bool clearHitCompleteAction = false)
		{
			// With a null callback, the answer to this forced poll and to any later poll is
			// discarded.
			if (clearHitCompleteAction)
				onGetHitResult = null;
				
			Hit(true);			
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			// Drops references and clears the lists when the panel is destroyed.
			machine = null;
			windows = null;
			userTournamentPositionInfo = null;
			coinsMegaEffect = null;
			gameController = null;
			winBonusEffect = null;
			alphaHelper = null;
			playersInfo = null;
			players.ClearItems(); players = null;
			top3items.ClearItems(); top3items = null;
			prizeAddedItems.ClearItems(); prizeAddedItems = null;
			onGetHitResult = null;
		}
	}
}
