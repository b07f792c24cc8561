/*
 * Runs the daily bonus window. A wheel of eight multipliers is spun to scale a base bet derived
 * from the player's old max bet, then a cycling frame picks one of the unlocked machines' bonus
 * games, and the start button loads that machine. OnEnable resets the window, labels the wheel and
 * fills the bonus game slots. StartWheel picks the result up front and stores the prize in
 * GameManagerStatics.dailyBonusBet before the wheel stops. Update turns the wheel while a tween
 * lowers its speed. The chain OnWheelEnd, AnimateFlyingInfo, AnimateWinBetText, SelectBonus then
 * leads to the slot selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

using SolvoTix;

namespace RenteNix
{
	public class DailyBonus : Window
	{
		#region Fields
		[Space(10)]
		public HomeController homeController;
		
		[Space(10)]
		public tk2dUIItem closeButton;

		[Space(10)]
		public GameObject wheelArrow;
		public GameObject wheel;
		public tk2dUIItem wheelStartButton;
		public tk2dSprite whellStartNormal;
		public Highlight wheelBack;

		[Space(10)]
		public tk2dSprite spinHelp;
		public Highlight spinHelpHighlight;

		public GameObject CFX_EffectPrefab;

		
		[Space(10)]
		public tk2dSprite title;
		public tk2dTextMesh bet;
		public AudioAction wheelAudioAction;

		public tk2dUIItem bonusStart;
		public AlphaHelper bonusStartButton;

		#region SLOTS
		[Space(10)]
		public List<DailyBonusGame> bonusGames = new List<DailyBonusGame>();
		#endregion

		[Space(10)]
		public tk2dTextMesh winBetText;
		public tk2dTextMesh flyingInfo;

		#region Private fields
		private long 				actualBet;
		/// <summary>
		/// Multiplier landed on; set in StartWheel from betsInWhell.
		/// </summary>
		private long 				actualMultiplicator = 1;
		private int 				bonusGameIndex;
		
		/// <summary>
		/// Pool drawn from when labelling the wheel. OnEnable fills it with 1, 2, 2, 3, 3, 3, 4, 6,
		/// one entry per segment.
		/// </summary>
		private List<ObscuredInt> 	allBets = new List<ObscuredInt>();
		/// <summary>
		/// Multipliers in draw order, so index i is the label at segment i (angle i*wheelAngle).
		/// StartWheel picks the result from this list.
		/// </summary>
		private List<ObscuredInt> 	betsInWhell = new List<ObscuredInt>();
		/// <summary>
		/// Label clones made in OnEnable and destroyed in OnDisable; the template label bet is not
		/// in this list.
		/// </summary>
		private List<GameObject> 	betsObjs = new List<GameObject>();
		/// <summary>
		/// Slots that received an unlocked machine's bonus game, in bonusGames order. The selection
		/// animation cycles only over these.
		/// </summary>
		private List<DailyBonusGame> bonusGamesToChoose = new List<DailyBonusGame>();

		private float 				loopSoundLength;
		private float 				endSoundLength;
		
		private float				rotateAngle;
		private float				rotateTime;
		private float				rotateTimeWanted;
		private float				rotateSpeed;
		private float 				maxRotateSpeed = 100f;
		private bool				rotating = false;
		/// <summary>
		/// Degrees actually turned since the spin started, summed per frame in Update.
		/// </summary>
		private float 				rotated;
		/// <summary>
		/// Radius used to place the labels; wheelAngle below is the gap between segments, and 45
		/// degrees gives eight of them.
		/// </summary>
		private float 				wheelRadius = 163f;
		private float 				wheelAngle = 45f;
		#endregion
		#endregion
		
		
		#region MonoBehaviour methods
		public override void Awake()		
		{
			base.Awake();
			
			Libs.Assert.IsAssigned(closeButton);
			Libs.Assert.IsAssigned(wheelArrow);
			Libs.Assert.IsAssigned(wheel);
			Libs.Assert.IsAssigned(wheelStartButton);
			Libs.Assert.IsAssigned(whellStartNormal);
			Libs.Assert.IsAssigned(wheelBack);
			Libs.Assert.IsAssigned(spinHelp);
			Libs.Assert.IsAssigned(spinHelpHighlight);
			Libs.Assert.IsAssigned(CFX_EffectPrefab);

			Libs.Assert.IsAssigned(title);
			Libs.Assert.IsAssigned(bet);
			Libs.Assert.IsAssigned(wheelAudioAction);
			Libs.Assert.IsAssigned(bonusStartButton);

			Libs.Assert.IsAssigned(winBetText);
			Libs.Assert.IsAssigned(flyingInfo);

			flyingInfo.gameObject.Deactivate();
		}

		public override void Update()
		{
			base.Update();

			if(rotating)
			{
				// Negative z turns the wheel clockwise at rotateSpeed, which the tween started in
				// StartWheel lowers to zero. Quaternion.Angle gives the unsigned turn made this
				// frame.
				float deltaAngle = -rotateSpeed * Time.deltaTime;
				Quaternion lastRotation = wheel.transform.rotation;
				wheel.transform.Rotate(0, 0, deltaAngle);
				float changedAngle = Quaternion.Angle(wheel.transform.rotation, lastRotation);
				rotated += changedAngle;
				rotateTime += Time.deltaTime;
				// Stepping stops once rotated reaches roughly rotateAngle - 330, which is
				// finalSpinAngle + 720. For index 2, finalSpinAngle is 270, so the wheel turns
				// about 990 degrees and label 2, placed 90 degrees clockwise from the top, ends
				// near the top. If the speed reaches zero first, the wheel stops short of that.
				if(rotateAngle - rotated <= 330f + changedAngle)
					rotating = false;
			}
		}
		
		public override void OnEnable()
		{
			base.OnEnable();
			
			closeButton.OnClick += HideWindow;
			wheelStartButton.OnClick += StartWheel;

			// The close button starts hidden at y 430; OnShowWindowEnd slides it down to 342, and
			// HideWindow slides it back up before hiding.
			closeButton.gameObject.SetLocalPositionY(430f);
			closeButton.gameObject.Deactivate();

			bonusStart.OnClick += StartBonusGame;

			title.SetAlpha(0f);
			spinHelp.SetAlpha(0f);
			wheelStartButton.enabled = true;
			
			wheel.transform.rotation = Quaternion.identity;

			foreach(DailyBonusGame dbg in bonusGames)
				dbg.ActivateRam(false);

			whellStartNormal.SetSprite("btn_start01");

			bonusStartButton.gameObject.Deactivate();
			bonusStartButton.SetAlpha(0f);

			// fill the wheel with bets
			int betsNum = 8;
			// The template label bet is segment 0; the loop below clones segments 1 to 7 under the
			// same parent and at the same z.
			Transform parent = bet.transform.parent;
			float lastZ = bet.transform.localPosition.z;

			allBets.Clear();
			betsInWhell.Clear();

			// Base bet is the old max bet times the config coefficient, at least 40, then divided
			// by 60 and rounded. Example: a totalbet of 6000 gives randomBet 100 before
			// Utils.RoundToNiceNumber.
			long totalbet = gm.GetOldMaxBetForLevel(null) * (long)ConfigGame.dailyBonusCoef;
			
			if(totalbet < 40)
				totalbet = 40;
			
			long randomBet = (long) (totalbet / 20f / 3f);
			actualBet = Utils.RoundToNiceNumber(randomBet);

			// Eight multipliers for eight segments. GetBet removes every draw except the last
			// remaining entry, so each value appears on the wheel exactly as many times as it is
			// added here.
			for(int i = 0; i < 1; i++)
				allBets.Add(1);
			for(int i = 0; i < 2; i++)
				allBets.Add(2);
			for(int i = 0; i < 3; i++)
				allBets.Add(3);
			for(int i = 0; i < 1; i++)
				allBets.Add(4);
			for(int i = 0; i < 1; i++)
				allBets.Add(6);

			// Segment 0's multiplier is drawn first and becomes betsInWhell[0].
			bet.text = Utils.GetNumber(GetBet(), 9) + "x";
			for(int i = 1; i < betsNum; i++)
			{
				// Segment i sits i*45 degrees clockwise from the top, with sin for x and cos for
				// y. Its label is turned clockwise by the same angle.
				float x = wheelRadius * Utils.Sin(i*wheelAngle);
				float y = wheelRadius * Utils.Cos(i*wheelAngle);
				tk2dTextMesh textMesh = GameObject.Instantiate(bet);
				textMesh.name = "bet" + i;
				textMesh.transform.parent = parent;
				textMesh.transform.localPosition = new Vector3(x, y, lastZ);
				textMesh.transform.Rotate(0, 0, -i*wheelAngle);
				
				textMesh.text = Utils.GetNumber(GetBet(), 9) + "x";
				betsObjs.Add(textMesh.gameObject);
			}

			// choose bonus games to show
			List<int> unlockedMachines = new List<int>();
			// Players below level 11 are checked as level 11, so machines unlocking at level 11 or
			// lower are always eligible.
			int minUnlocked = 11;
			
			foreach(KeyValuePair<int, MachineInfo> pair in gm.machinesInfo)
			{
				int actualLevel = (int) gm.ActualLevel;
				if(actualLevel < minUnlocked)
					actualLevel = minUnlocked;
				if(actualLevel < pair.Value.unlockLevel)
					continue;
				if(!pair.Value.hasBonusGame)
					continue;
				// Machines delivered as bundles are offered only once downloaded.
				if(pair.Value.bundle && !gm.bundle.IsMachineDownloaded(pair.Value) )
					continue;
				
				// Only positive asset numbers are collected, matching DailyBonusGame.SetSprite,
				// which loads an icon only for assetNum > 0.
				if(pair.Value.assetNum > 0)
					unlockedMachines.Add(pair.Value.assetNum);
			}

			bonusGamesToChoose.ClearItems();
			// update bonus game to show
			for(int i = 0; i < bonusGames.Count; i++)
			{
				DailyBonusGame dbg = bonusGames[i];
				// Slots that find unlockedMachines empty hide their icon and are not added to
				// bonusGamesToChoose.
				if(unlockedMachines.Count > 0)
				{
					int assetNum = unlockedMachines.RandomItemAndRemove();
					bonusGamesToChoose.Add(dbg);
					dbg.SetSprite(true, assetNum);
				}
				else
				{
					dbg.SetSprite(false, 0);
				}
				
				dbg = null;
			}

			parent = null;
			unlockedMachines = null;

			// "?" replaces the multiplier and the win until the wheel result is shown.
			UpdateWinBetText("?");

			SoundManager soundmanager = CSingleton<SoundManager>.Instance;
			// These clip lengths set the spin timing: full speed is one turn per loop clip, and
			// the slowdown lasts as long as the end clip.
			loopSoundLength = soundmanager.GetClipLength("bonusWheelLoop");
			endSoundLength = soundmanager.GetClipLength("bonusWheelEnd");
			soundmanager = null;
		}

		/// <summary>
		/// Flies the multiplier label from a fixed start to the win text over 2 seconds. On the way
		/// it turns from -90 degrees to 0 and pulses to 1.5 scale. Finishing the move starts
		/// AnimateWinBetText; finishing the rotation calls OnEnd.
		/// </summary>
		private void AnimateFlyingInfo(Action OnEnd)
		{
			this.flyingInfo.text = Utils.GetNumber(actualMultiplicator, 9) + "x";
			this.flyingInfo.transform.localPosition = new Vector3(-262.1f, 166, -1);
			this.flyingInfo.transform.localRotation = Quaternion.Euler(0, 0, -90);
			this.flyingInfo.gameObject.Activate();

			float time = 2f;
			LeanTween.move(this.flyingInfo.gameObject,
			               this.winBetText.transform.position,
			               time
				)
				.setEase(LeanTweenType.easeInOutQuad)
				.setOnComplete(AnimateWinBetText);
			
			LeanTween.rotateZ(this.flyingInfo.gameObject,
			                  0,
			                  time
				)
				.setEase(LeanTweenType.easeInOutQuad)
				.setOnComplete(OnEnd);
			
			LeanTween.scale(this.flyingInfo.gameObject,
			                Vector3.one * 1.5f,
			                time * .5f
				)
				.setEase(LeanTweenType.easeInOutQuad)
				.setLoopPingPong(2);
		}

		private void AnimateWinBetText()
		{
			this.flyingInfo.gameObject.Deactivate();
			LeanTween.value(this.winBetText.gameObject, SetWinText, 0, 1, .6f)
				.setEase(LeanTweenType.easeInOutQuad)
				.setOnComplete(SelectBonus);
		}

		/// <summary>
		/// Tween callback with pc going from 0 to 1. The multiplier and win count up while the base
		/// bet stays fixed. Example: multiplier 3, base 100, dailyBonusBet 300 and pc 0.5 show 1 x
		/// 100 = 150.
		/// </summary>
		private void SetWinText(float pc)
		{
			this.winBetText.text = string.Format("{0} x {1} = {2}",
			                                     Utils.GetNumber((long) (actualMultiplicator * pc), 9),
			    		              Utils.GetNumber(actualBet, 9),
			                                     Utils.GetNumber((long) ((int)GameManagerStatics.dailyBonusBet * pc), 9));

		}

		/// <summary>
		/// A non-empty text replaces both the multiplier and the win, leaving the base bet shown;
		/// null or empty shows the real values.
		/// </summary>
		private void UpdateWinBetText(string text = null)
		{
			this.winBetText.text = string.Format("{0} x {1} = {2}",
			                                     !String.IsNullOrEmpty(text) ? text : Utils.GetNumber(actualMultiplicator, 9),
			    		                     Utils.GetNumber(actualBet, 9),
			                                     !String.IsNullOrEmpty(text) ? text : Utils.GetNumber((int)GameManagerStatics.dailyBonusBet, 9));
		}
		
		public override void OnDisable()
		{
			base.OnDisable();
			
			closeButton.OnClick -= HideWindow;
			wheelStartButton.OnClick -= StartWheel;

			bonusStart.OnClick -= StartBonusGame;

			if(spinHelpHighlight)
				spinHelpHighlight.StopEffect();
			
			// Destroys the clones from OnEnable, so the next OnEnable starts again from the single
			// template label.
			for(int i = 0; i < betsObjs.Count; i++)
				GameObject.Destroy(betsObjs[i]);

			betsObjs.ClearItems();

			foreach(DailyBonusGame dbg in bonusGames)
				dbg.StopHighlightIcon();
		}
		#endregion




		#region Callbacks
		private void SetRotateSpeed(float val)
		{
			rotateSpeed = val;
		}
		#endregion

		#region Miscellaneous
		/// <summary>
		/// Draws a random multiplier, records it in betsInWhell in draw order, and removes it
		/// unless it is the last one left. After eight draws from eight entries, the pool still
		/// holds the final entry.
		/// </summary>
		private int GetBet()
		{
			int index = allBets.RandomIndex();
			int bet = allBets[index];
			betsInWhell.Add(bet);
			if(allBets.Count > 1)
				allBets.RemoveAt(index);

			return bet;
		}
		#endregion




		#region Public methods
		/// <summary>
		/// Hiding is deferred: the close button slides up to 430, and only then does DoHideWindow
		/// run the base hide.
		/// </summary>
		public override void HideWindow()
		{
			LeanTween.moveLocalY(closeButton.gameObject,
			                     430,
			                     .6f)
				.setEase(LeanTweenType.easeInOutQuad)
				.setOnComplete(DoHideWindow);
		}

		void DoHideWindow()
		{
			closeButton.gameObject.Deactivate();
			base.HideWindow();
		}

		public override void OnShowWindowEnd()
		{
			base.OnShowWindowEnd();
			
			title.AnimateAlpha(0, 1, 0.6f);

			closeButton.gameObject.Activate();
			LeanTween.moveLocalY(closeButton.gameObject,
			                     342,
			                     .6f)
				.setEase(LeanTweenType.easeInOutQuad);

			spinHelp.AnimateAlpha(0, 1, 0.3f, StartHighlightSpinHelp);
		}

		void StartHighlightSpinHelp()
		{
			spinHelpHighlight.StartEffect(HighlightMode.lightUpOriginColor);
		}

		IEnumerator StopSpinHelp()
		{
			spinHelpHighlight.StopEffect();
			yield return new WaitForEndOfFrame();
			spinHelp.AnimateAlpha(spinHelp.color.a, 0, 0.6f);
		}

		/// <summary>
		/// Decides the outcome before the spin starts: a random segment, its multiplier, and the
		/// prize multiplier*actualBet stored in GameManagerStatics.dailyBonusBet.
		/// </summary>
		void StartWheel()
		{
			wheelStartButton.enabled = false;

			whellStartNormal.SetSprite("btn_start03");

			StartCoroutine(StopSpinHelp());

			int fastTurns = 3;
			float fastTurnTime = loopSoundLength;
			float slowDownDelay = 0;

			int randomBetIndex = betsInWhell.RandomIndex();
			// Clockwise turn that brings segment randomBetIndex to the top: index 0 needs 360
			// degrees, index 3 needs 225.
			float finalSpinAngle = 360 - randomBetIndex * 45;
			actualMultiplicator = betsInWhell[randomBetIndex];
			GameManagerStatics.dailyBonusBet = (int)(actualMultiplicator * actualBet);

			// Target is three extra full turns plus the final angle, minus 30. Example: index 3
			// gives 225 - 30 + 1080 = 1275 degrees.
			rotateAngle = finalSpinAngle - 30 + fastTurns * 360;
			// At one turn per loop clip, 1275 degrees with a 2 s clip takes about 7.08 s at full
			// speed.
			rotateTimeWanted = (rotateAngle / 360.0f) * fastTurnTime;
			rotating = true;
			maxRotateSpeed = 360 / fastTurnTime;
			rotateSpeed = maxRotateSpeed;
			rotated = 0;
			rotateTime = 0;

			wheelAudioAction.PlayClipLoop("bonusWheelLoop");
			wheelBack.StartEffect(HighlightMode.lightUpOriginColor);
			
			// The slowdown starts once the time beyond the three fast turns has passed: 7.08 - 6 +
			// 0.01 = 1.09 s in the example. The speed then tweens to 0 over the end clip, and that
			// tween's completion calls OnWheelEnd. PlayEndLoop switches the audio at the same
			// moment.
			slowDownDelay = rotateTimeWanted - fastTurns*fastTurnTime + 0.01f;
			LeanTween.cancel(wheel);
			LeanTween.value(wheel, SetRotateSpeed, maxRotateSpeed, 0, endSoundLength)
				.setDelay(slowDownDelay)
				.setOnComplete(OnWheelEnd);
			LeanTween.delayedCall(slowDownDelay
			                      , PlayEndLoop);
		}

		/// <summary>
		/// Called when the speed tween ends. It spawns the effect 120 units below the arrow and
		/// starts the flying multiplier, whose chain ends in SelectBonus.
		/// </summary>
		void OnWheelEnd()
		{
			Vector3 pos = this.wheelArrow.transform.position;
			pos.y -= 120;

			ShowWinEffect(pos, null);

			AnimateFlyingInfo(null);
		}

		void SelectBonus()
		{
			StartCoroutine(StartSelectBonusGame());
		}

		IEnumerator StartSelectBonusGame()
		{
			foreach(DailyBonusGame dbg in bonusGamesToChoose)
				dbg.HighlightIcon();
			
			wheelBack.StopEffect();
			int stepCount = UnityEngine.Random.Range(10,30);
			float time = 0.2f;
			int numSlow = 6;
			
			int prev = 0;
			bonusGameIndex = 0;
			int i = 0;
			// Steps the frame one slot at a time, wrapping over bonusGamesToChoose, for 10 to 29
			// steps, since Random.Range with ints excludes 30. The winning slot is (stepCount-1)
			// mod count. This needs at least one slot; with none, the remainder by zero throws.
			while(i < stepCount)
			{
				// At i 0 this is -1, because the C# remainder keeps the sign, but it is only used
				// when i > 0.
				prev = ((i - 1) % bonusGamesToChoose.Count);
				bonusGameIndex = (i % bonusGamesToChoose.Count);
				
				if(i > 0)
					bonusGamesToChoose[prev].ActivateRam(false);
				
				bonusGamesToChoose[bonusGameIndex].ActivateRam(true);
				
				wheelAudioAction.PlayClip("slotStop");

				i++;

				// The last six waits grow by 0.06 s each. With 20 steps, the first 14 waits are
				// 0.2 s, then 0.26 rising to 0.56 s after the final step.
				if(stepCount - i < numSlow)
					time = 0.2f + ((numSlow - (stepCount - i)) * 0.06f);
				
				yield return new WaitForSeconds(time);
			}
			
			// Unpicked slots fade to 30% alpha; the picked slot keeps its frame, and the start
			// button then appears.
			for(i = 0; i < bonusGamesToChoose.Count; i++)
			{
				bonusGamesToChoose[i].StopHighlightIcon();
				
				if(i != bonusGameIndex)
					bonusGamesToChoose[i].AnimateIconAlpha(0.3f);
			}
			
			bonusStartButton.gameObject.Activate();
			bonusStartButton.Show();
		}
		
		/// <summary>
		/// Looping is switched off before the end clip plays, so the end clip plays once.
		/// </summary>
		void PlayEndLoop()
		{
			wheelAudioAction.Stop();
			wheelAudioAction.GetComponent<AudioSource>().loop = false;
			wheelAudioAction.PlayClip("bonusWheelEnd");
		}
		#endregion




		#region Callbacks
		
		/// <summary>
		/// Loads the machine whose asset number the selected slot holds, and flags the load as
		/// coming from the daily bonus.
		/// </summary>
		private void StartBonusGame()
		{
			int assetIndex = this.bonusGamesToChoose[bonusGameIndex].BonusGameId;
			
			GameManagerStatics.dailyBonusLoadBonusGame = true;
			homeController.LoadMachineByAssetNumber(assetIndex, false);
		}
		
		/// <summary>
		/// Spawns the effect under this window, turned 180 degrees about y. When OnEnd is given, it
		/// fires after the particle start lifetime.
		/// </summary>
		private void ShowWinEffect(Vector3 pos, Action OnEnd)
		{					
			GameObject effectObject = GameObject.Instantiate(CFX_EffectPrefab);
			effectObject.transform.parent = this.gameObject.transform;
			effectObject.transform.position = pos;
			effectObject.transform.rotation = Quaternion.identity;
			effectObject.transform.Rotate(0, 180, 0);
			
			if(OnEnd != null)
				LeanTween.delayedCall(effectObject.GetComponent<ParticleSystem>().startLifetime,
			                      OnEnd);
		}
		#endregion


		public override void OnDestroy()
		{
			base.OnDestroy();
			
			homeController = null;
			CFX_EffectPrefab = null;
			betsObjs.ClearItems();
			betsObjs = null;
		}
	}
}
