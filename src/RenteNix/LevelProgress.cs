/*
 * Draws a row of progress dots along a curved line between two unlock levels and lights the dots
 * the player's level has passed, with an arrow on the furthest lit one. Init builds the dots once
 * on a spline through a hand-placed coordinate table, and RefreshPoints recomputes which are lit
 * from gm.ActualLevel. Lit state lives only in each dot's sprite name, which the count properties
 * read back. To animate a gain, SavePointsAndDisable or SaveLastProgress first switch newly lit
 * dots off into highlightedPoints and hide the arrow. AnimatePoints or AnimateRemainingPoints then
 * relight them one at a time, pausing while a tutorial or window is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Libs;

namespace RenteNix
{
	public class LevelProgress : MonoBehaviourGM 
	{
		public enum LineMode { line1 = 0, line2 = 1 };

		#region Inspector vars
		[Space(10)]
		public tk2dSprite levelPoint;

		[HideInInspector]
		public GameObject levelProgressArrow;
		#endregion

		#region Members
		private LineMode mode;
		/// <summary>
		/// Curve control points in sprite pixel coordinates. Init rewrites the chosen table in
		/// place into local coordinates, so it must be converted only once.
		/// </summary>
		private Vector3[] line1Positions = new Vector3[]
		{
			new Vector3(   0F, 204F, 0F), new Vector3(   0F, 204F, 0F),
			new Vector3(  11F, 208F, 0F), new Vector3(  18F, 210F, 0F),
			new Vector3(  27F, 211F, 0F), new Vector3(  37F, 211F, 0F),
			new Vector3(  46F, 211F, 0F), new Vector3(  53F, 209F, 0F),
			new Vector3(  66F, 206F, 0F), new Vector3(  75F, 201F, 0F),
			new Vector3(  82F, 195F, 0F), new Vector3(  87F, 185F, 0F),
			new Vector3(  89F, 176F, 0F), new Vector3(  90F, 167F, 0F),
			new Vector3(  90F, 153F, 0F), new Vector3(  87F, 143F, 0F),
			new Vector3(  85F, 132F, 0F), new Vector3(  81F, 118F, 0F),
			new Vector3(  77F, 106F, 0F), new Vector3(  74F,  94F, 0F),
			new Vector3(  70F,  83F, 0F), new Vector3(  66F,  73F, 0F),
			new Vector3(  64F,  61F, 0F), new Vector3(  64F,  50F, 0F),
			new Vector3(  69F,  38F, 0F), new Vector3(  77F,  28F, 0F),
			new Vector3(  86F,  23F, 0F), new Vector3(  99F,  19F, 0F),
			new Vector3( 108F,  19F, 0F), new Vector3( 116F,  20F, 0F),
			new Vector3( 130F,  23F, 0F), new Vector3( 140F,  25F, 0F),
			new Vector3( 149F,  27F, 0F), new Vector3( 159F,  29F, 0F),
			new Vector3( 162F,  30F, 0F), new Vector3( 162F,  30F, 0F),
		};

		private Vector3[] line2Positions = new Vector3[]
		{
			new Vector3(   0F,  40F, 0F), new Vector3(   0F,  40F, 0F),
			new Vector3(   8F,  44F, 0F), new Vector3(  15F,  46F, 0F),
			new Vector3(  22F,  46F, 0F), new Vector3(  29F,  45F, 0F),
			new Vector3(  39F,  43F, 0F), new Vector3(  47F,  41F, 0F),
			new Vector3(  57F,  37F, 0F), new Vector3(  64F,  36F, 0F),
			new Vector3(  72F,  35F, 0F), new Vector3(  79F,  36F, 0F),
			new Vector3(  85F,  38F, 0F), new Vector3(  91F,  42F, 0F),
			new Vector3(  97F,  48F, 0F), new Vector3( 100F,  55F, 0F),
			new Vector3( 103F,  61F, 0F), new Vector3( 104F,  71F, 0F),
			new Vector3( 102F,  82F, 0F), new Vector3(  98F,  88F, 0F),
			new Vector3(  93F,  98F, 0F), new Vector3(  85F, 106F, 0F),
			new Vector3(  79F, 113F, 0F), new Vector3(  71F, 120F, 0F),
			new Vector3(  65F, 126F, 0F), new Vector3(  58F, 132F, 0F),
			new Vector3(  52F, 142F, 0F), new Vector3(  50F, 150F, 0F),
			new Vector3(  49F, 160F, 0F), new Vector3(  51F, 171F, 0F),
			new Vector3(  54F, 177F, 0F), new Vector3(  57F, 185F, 0F),
			new Vector3(  62F, 189F, 0F), new Vector3(  69F, 194F, 0F),
			new Vector3(  77F, 197F, 0F), new Vector3(  83F, 198F, 0F),
			new Vector3(  91F, 199F, 0F), new Vector3(  98F, 198F, 0F),
			new Vector3( 106F, 196F, 0F), new Vector3( 116F, 194F, 0F),
			new Vector3( 125F, 191F, 0F), new Vector3( 132F, 188F, 0F),
			new Vector3( 141F, 184F, 0F), new Vector3( 149F, 181F, 0F),
			new Vector3( 155F, 179F, 0F), new Vector3( 164F, 177F, 0F),
			new Vector3( 164F, 177F, 0F),
		};
		
		private float spriteWidth = 165f;
		private float spriteHeight = 230f;

		/// <summary>
		/// Points at whichever table Init picked, after its conversion.
		/// </summary>
		private Vector3[] positions;
		private int pointsNumber = 9;
		private int prevUnlockLevel;
		private int nextUnlockLevel;
		private List<tk2dSprite> points = new List<tk2dSprite>();
		/// <summary>
		/// Dots switched off so the coroutines can relight them. The save methods fill it, and
		/// SaveLastProgress and AnimateRemainingPoints clear it.
		/// </summary>
		private List<tk2dSprite> highlightedPoints = new List<tk2dSprite>();

		/// <summary>
		/// Guards Init so the dots are created and the table converted only on the first call.
		/// </summary>
		private bool inited;
		/// <summary>
		/// Set when a save call hid the arrow; AnimateRemainingPoints restores the arrow only while
		/// this is true.
		/// </summary>
		private bool arrowSaved;
		#endregion

		#region Properties
		public bool HasActivePoints
		{
			get 
			{
				foreach (var p in points)
				{
					// Lit state is stored only as the sprite name, so this compares names rather
					// than a flag.
					if (p.CurrentSprite.name == "progressPoint_on")
						return true;
				}
				return false;
			}
		}

		public int NumberOfActivePoints
		{
			get
			{
				int number = 0;
				foreach (var p in points)
				{
					if (p.CurrentSprite.name == "progressPoint_on")
						number ++;
				}
				return number;
			}
		}
		#endregion

		#region Unity methods
		void Awake() 
		{
			Assert.IsAssigned(levelPoint);
		}

		void Start()
		{
			levelPoint.Deactivate();
		}
		
		void Update()
		{
		}
		#endregion

		#region Members
		public void Init(int prevLevel, int currLevel, bool wantLine1)
		{
			// Repeat calls ignore the new arguments and only refresh lit state; the levels and the
			// curve are fixed by the first call.
			if (inited) 
			{
				RefreshPoints();
				return;
			}
			inited = true;

			prevUnlockLevel = prevLevel;
			nextUnlockLevel = currLevel;

			mode = wantLine1 ? LineMode.line1 : LineMode.line2;

			var sprite = this.Get2dSprite();
			if (sprite) 
			{
				sprite.SetSprite(wantLine1 ? "progressline_01" : "progressline_02");
			}

			float halfSpriteWidth = spriteWidth * 0.5f;
			float halfSpriteHeight = spriteHeight * 0.5f;

			positions = wantLine1 ? line1Positions : line2Positions;

			// Centres the curve on the sprite and mirrors y about its centre. For the first line1
			// point (0, 204), x becomes 0 - 82.5 = -82.5 and y becomes 230 - 204 - 115 = -89.
			for (int i = 0; i < positions.Length; ++i)
			{
				positions[i].x -= halfSpriteWidth;
				positions[i].y = spriteHeight - positions[i].y - halfSpriteHeight;
			}
			var spline = new LTSpline(positions);
			// With 9 dots delta is 0.1, so t runs 0.1, 0.2 … 0.9 and no dot sits on either end of
			// the curve.
			float delta = 1f / (pointsNumber + 1); // equal intervals

			for (int i = 0; i < pointsNumber; ++i)
			{
				var point = Instantiate(levelPoint);
				point.name = "point_" + i;
				point.transform.parent = transform;
				float t = i * delta + delta;
				Vector3 v = spline.point(t);
				v.z = -0.2f;
				point.transform.localPosition = v;
				// Even indices 0, 2, 4, 6 and 8 are drawn at 70% size, so small and full-size dots
				// alternate.
				if (i % 2 == 0)
				{
					point.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
				}
				points.Add(point);

				point.Activate();
			}

			RefreshPoints();
		}

		public IEnumerator AnimatePoints(float time, GameObject particleEffect = null, AudioSource sound = null, Tutorial tut = null, Windows win = null)
		{
			if (sound != null)
			{
				sound.PlayWithVolumeCheck("levelProgressCounting");
			}

			// Time is split evenly over the queued dots: 1.5 s over 3 dots gives 0.5 s each. With
			// an empty queue the loop never runs, so the result of the division is never used.
			float partTime = time / highlightedPoints.Count;
			foreach (var p in highlightedPoints)
			{
				// Before each dot it waits frame by frame while a tutorial or window is open, so
				// the sequence resumes where it paused.
				while (CheckTutorialActive(tut) || CheckWindowsOpened(win))
				{
					yield return new WaitForEndOfFrame();
				}
				p.SetSprite("progressPoint_on");
				if (particleEffect != null)
				{
					var go = Instantiate(particleEffect, Vector3.zero, particleEffect.transform.rotation);
					go.transform.parent = p.transform;
					go.transform.localPosition = new Vector3(0, 0, 0.1f);

					var ps = go.GetComponent<ParticleSystem>();
					ps.playOnAwake = false;
					ps.loop = false;
					ps.startSize = 40;
					// Particles live half again as long as a step, so each burst overlaps the next
					// dot.
					ps.startLifetime = partTime * 1.5f;
					ps.startSpeed = 300;
					ps.maxParticles = 20;

					ps.Play();
					yield return new WaitForSeconds(partTime);
				}
				else
				{
					yield return new WaitForSeconds(partTime);
				}
			}
			if(sound != null)
			{
				sound.Stop();	
			}
		}
		
		bool CheckTutorialActive(Tutorial tut)
		{
			return tut != null && tut.IsActive;
		}

		bool CheckWindowsOpened(Windows win)
		{
			return win != null && win.WindowOpened();
		}

		public IEnumerator AnimateRemainingPoints(float time, GameObject particleEffect = null, AudioSource sound = null, Tutorial tut = null, Windows win = null, Action OnEnd = null)
		{
			if (highlightedPoints.Count > 0)
			{
				if (sound != null)
				{
					sound.PlayWithVolumeCheck("levelProgressCounting");
				}
				// Unlike AnimatePoints, this divides by all dots rather than the queued ones. With
				// time 1.8 and 9 dots each step is 0.2 s, so relighting 3 dots takes 0.6 s.
				float partTime = time / points.Count;

				foreach (var p in highlightedPoints)
				{
					while (CheckTutorialActive(tut) || CheckWindowsOpened(win))
					{
						yield return new WaitForEndOfFrame();
					}
				
					p.SetSprite("progressPoint_on");
					if (particleEffect != null)
					{
						var go = Instantiate(particleEffect, Vector3.zero, particleEffect.transform.rotation);
						go.transform.parent = p.transform;
						go.transform.localPosition = new Vector3(0, 0, 0.1f);
					
						var ps = go.GetComponent<ParticleSystem>();
						ps.playOnAwake = false;
						ps.loop = false;
						ps.startSize = 40;
						ps.startLifetime = partTime * 1.5f;
						ps.startSpeed = 300;
						ps.maxParticles = 20;
					
						ps.Play();
						yield return new WaitForSeconds(partTime);
					}
					else
					{
						yield return new WaitForSeconds(partTime);
					}
				}
				if(sound != null)
				{
					sound.Stop();	
				}

				if (levelProgressArrow != null && arrowSaved)
				{
					while (CheckTutorialActive(tut) || CheckWindowsOpened(win))
					{
						yield return new WaitForEndOfFrame();
					}
					if (sound != null)
					{
						sound.PlayWithVolumeCheck("arrowSound");
					}
					// The arrow starts enlarged and 50 units above the dot, then bounces back to
					// its old scale and down to local y 0 over one second. Its Highlight is
					// removed for the drop and added again when the move completes.
					var initScale = levelProgressArrow.transform.localScale;
					levelProgressArrow.transform.localScale = new Vector3(2.5f, 2.5f, 1f);
					levelProgressArrow.transform.localPosition = new Vector3(0, 50f, -0.2f);

					var hl = levelProgressArrow.GetComponent<Highlight>();
					if (hl != null)
					{
						Destroy(hl);
					}

					if (arrowSaved)
					{
						levelProgressArrow.Activate();
						arrowSaved = false;

						LeanTween.scale(levelProgressArrow, initScale, 1f).setEase(LeanTweenType.easeOutBounce);

						LeanTween.moveLocal(levelProgressArrow, levelProgressArrow.transform.localPosition - Vector3.up * 50f, 1f)
							.setEase(LeanTweenType.easeOutBounce)
							.setOnComplete(() => 
							               {
								hl = levelProgressArrow.AddComponent<Highlight>();
								hl.value = 5f;
								hl.playOnEnable = true;
								hl.mode = HighlightMode.upDown;
								
								hl.StartEffect(HighlightMode.upDown);
							});
					}
				}
				// Emptied so that a later call does not replay these dots.
				highlightedPoints.Clear();
			}
			
			// OnEnd runs even when nothing was queued, so callers can always chain on it.
			if (OnEnd != null)
			{
				OnEnd();
				OnEnd = null;
			}
		}

		public void ResetPoints()
		{
			foreach (var p in points)
			{
				p.SetSprite("progressPoint_off");
			}
			GameManagerStatics.lastLevelProgressInfo.Reset();
		}

		public void ResetPointsAsFirst(int machineNumber)
		{
			// Copies the last recorded machine and count into the first record. If machineNumber
			// matches that machine, the save below keeps that stored count of dots lit.
			GameManagerStatics.firstLevelProgressInfo.machineNumber = GameManagerStatics.lastLevelProgressInfo.machineNumber;
			GameManagerStatics.firstLevelProgressInfo.numberOfActivePoints = GameManagerStatics.lastLevelProgressInfo.numberOfActivePoints;

			SavePointsAndDisable(machineNumber);
		}

		public void SavePointsAndDisable(int machineNumber)
		{
			// For the machine recorded as first, only dots beyond its stored count are queued, and
			// the arrow check is skipped. For any other machine every lit dot is queued.
			if (machineNumber == GameManagerStatics.firstLevelProgressInfo.machineNumber)
			{
				SaveLastProgress(GameManagerStatics.firstLevelProgressInfo.numberOfActivePoints, false);
				return;
			}
			
			foreach (var p in points)
			{
				if (p.CurrentSprite.name == "progressPoint_on")
				{
					highlightedPoints.Add(p);
					p.SetSprite("progressPoint_off");
				}
			}
			
			if (levelProgressArrow != null && levelProgressArrow.activeSelf)
			{
				levelProgressArrow.Deactivate();
				arrowSaved = true;
			}
		}

		public void SaveLastProgress(int numberOfActivePoints, bool checkArrow = true)
		{
			highlightedPoints.Clear();
			// With checkArrow set and the arrow hidden, nothing is queued and the dots are left as
			// they are.
			if (checkArrow && levelProgressArrow != null && !levelProgressArrow.activeSelf)
			{
				return;
			}

			// Dots before numberOfActivePoints stay lit, and lit dots from that index on are
			// switched off and queued. With a count of 4 and 6 lit dots, dots 4 and 5 are queued.
			for (int i = numberOfActivePoints; i < points.Count; ++i)
			{
				if (points[i].CurrentSprite.name == "progressPoint_on")
				{
					highlightedPoints.Add(points[i]);
					points[i].SetSprite("progressPoint_off");
				}
			}

			// The arrow is hidden only if something was queued, so AnimateRemainingPoints brings
			// it back after dots that it actually relights.
			if (highlightedPoints.Count > 0 && levelProgressArrow != null && levelProgressArrow.activeSelf)
			{
				levelProgressArrow.Deactivate();
				arrowSaved = true;
			}
		}

		public void RefreshPoints()
		{
			bool arrowSet = false;
			var unlockLevel = (float)prevUnlockLevel;
			// Each dot stands for an evenly spaced level between the two unlock levels: prev 10
			// and next 20 give delta 1 and dots at levels 11 through 19.
			var delta = (float)(nextUnlockLevel - prevUnlockLevel)/(pointsNumber + 1);
			bool plevelHit = false;
			bool nlevelHit = false;

			for (int i = 0; i < points.Count; ++i)
			{
				var p = points[i];
				unlockLevel += delta;

				// Approximately absorbs float error from the repeated additions, so a dot at
				// exactly the current level counts as reached.
				plevelHit = unlockLevel <= (float)gm.ActualLevel || Mathf.Approximately(unlockLevel, (float)gm.ActualLevel);
				nlevelHit = unlockLevel + delta <= (float)gm.ActualLevel || Mathf.Approximately(unlockLevel + delta, (float)gm.ActualLevel);

				p.SetSprite(!plevelHit ? "progressPoint_off" : "progressPoint_on");

				// This holds for the last lit dot, the one whose next step lies beyond the current
				// level. At level 14 in the example above that is dot 3, and the arrow is parented
				// there. If no dot is lit, the arrow is left where it was.
				if (plevelHit && !nlevelHit && !arrowSet)
				{
					if (unlockLevel == nextUnlockLevel)
					{
						arrowSet = true;
					}
					levelProgressArrow.SetParent(p.gameObject);
					levelProgressArrow.transform.localPosition = new Vector3(0, 5f, -0.2f);
					levelProgressArrow.Activate();
				}
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			levelPoint = null;
			levelProgressArrow = null;
		}
		#endregion
	}
}
