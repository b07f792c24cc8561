/*
 * Shows one machine's level-unlock bonus: a reward amount, a progress line toward the unlock
 * level, and a claim button. Init stores the amount and a per-machine preference key, sets up the
 * child LevelProgress on its second curve, then picks the visual state. The click handler pays the
 * credits, plays the coin effect and writes the claimed flag to preferences, so later CheckEnabled
 * calls keep the panel disabled. When the coin effect ends, the panel switches to its grayed,
 * claimed look.
 */
using UnityEngine;
using Libs;
using System;

namespace RenteNix
{
	public class LevelBonus : MonoBehaviourGM 
	{
		#region Inspector vars
		[Space(10)]
		public GameObject levelProgressArrow;
		
		public tk2dTextMesh valueText;
		public tk2dTextMesh unlockText;

		public GameObject lockObj;

		public tk2dUIItem getButton;

		public LevelProgress levelProgress;

		[Space(10)]
		public Material normalMaterial;
		public Material grayMaterial;
		#endregion

		#region Members
		private long bonusAmount;
		private int unlockLevel;

		private string prefName = String.Empty;
		
		private CoinsEffect coinsEffect;
		private HomeController home;
		private tk2dSprite sprite;
		#endregion

		#region Unity methods
		void Start () 
		{
			Assert.IsAssigned(valueText);
			Assert.IsAssigned(unlockText);
			Assert.IsAssigned(lockObj);
			Assert.IsAssigned(getButton);
			Assert.IsAssigned(levelProgress);

			Assert.IsAssigned(normalMaterial);
			Assert.IsAssigned(grayMaterial);
		}
		
		void Awake() 
		{
			var hc = GameObject.FindGameObjectWithTag("homeController");
			if (hc)
			{
				home = hc.GetComponent<HomeController>();
				hc = null;
			}
			Assert.IsAssigned(home);

			// Subscribed here, but GetBonus reads coinsEffect, bonusAmount and prefName, so Init
			// must run before the first click.
			getButton.OnClick += GetBonus;

			sprite = this.Get2dSprite();
			Assert.IsAssigned(sprite);
		}
		#endregion

		#region Members
		public void Init(int machNum, long amount, CoinsEffect cf, 
		                 int prevUnlockLvl, int unlockLvl)
		{
			bonusAmount = amount;
			unlockLevel = unlockLvl;
			coinsEffect = cf;
			valueText.text = Utils.GetNumberWithSign(amount);
			// The key is built from the machine number, so each machine has its own claimed flag;
			// machNum 3 gives machine_bonus_3.
			prefName = "machine_bonus_" + machNum;

			levelProgress.levelProgressArrow = levelProgressArrow;
			levelProgress.Init(prevUnlockLvl, unlockLvl, false);

			CheckEnabled();
		}

		private void CheckEnabled()
		{
			// Claimable only when the player's level has reached unlockLevel and the stored flag
			// is unset. A claimed bonus is shown disabled, and the lock is then hidden again
			// because Enable(false) would otherwise show it.
			bool received = Utils.GetBoolPref(prefName, false);
			// Check if open
			Enable(gm.ActualLevel >= unlockLevel && !received);
			if (received) lockObj.SetActive(false);
		}

		public void RefreshProgress()
		{
			CheckEnabled();
			levelProgress.RefreshPoints();
		}

		private void Enable(bool en)
		{
			lockObj.SetActive(!en);
			getButton.gameObject.SetActive(en);
			if (!en)
			{
				unlockText.text = "LEVEL " + Utils.GetNumber(unlockLevel, 9);
			}
			valueText.color = (!en) ? new Color(0.75f, 0.75f, 0.75f) :
				new Color(1.0f, 0.8901961f, 0.54901963f);
			
			sprite.GetComponent<Renderer>().material = (!en) ? grayMaterial : normalMaterial;
		}
		
		private void OnCoinsEfffectEnd(long am)
		{
			Disable();
		}
		
		private void GetBonus()
		{
			Assert.IsAssigned(coinsEffect);
			
			getButton.enabled = false;
			coinsEffect.startObject = getButton.gameObject;
			coinsEffect.Show(bonusAmount, OnCoinsEfffectEnd);
			home.AddCredits(bonusAmount, false, true);
			home.ShowCoinsMegaEffect();

			// The flag is set and storage saved right after the payout, so the next CheckEnabled
			// reads the bonus as received.
			Utils.SetBoolPref(prefName, true);
			Storage.Save();
		}
		
		private void Disable()
		{
			Enable(false);
			lockObj.SetActive(false);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			
			coinsEffect = null;
			home = null;
			sprite = null;
			levelProgressArrow = null;

			normalMaterial = null;
			grayMaterial = null;
		}
		#endregion
	}
}
