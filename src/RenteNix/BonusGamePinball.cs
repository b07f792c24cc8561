using System.Collections;
using UnityEngine;

namespace RenteNix
{
	// The pinball: holding the shoot button charges the shot, releasing it shoots the ball; a ball
	// in a value target pays the target's multiplier times the bet. When the tries are used up the
	// win is credited and the game closes.
	public class BonusGamePinball : WindowGame
	{
		[Header("Pinball")]
		public GameObject sidePanel;
		public GameObject bottomPanel;
		public GameObject pins;
		public GameObject valueMultipliers;
		public tk2dSprite displaySprite;
		public GameObject coinEffect;
		public GameObject infoBoxHighLight;
		public tk2dUIItem shootButton;
		public tk2dSprite shootButtonNormalSprite;
		public tk2dSprite shootButtonActiveSprite;
		public tk2dTextMesh shootButtonNormalText;
		public tk2dTextMesh shootButtonActiveText;
		public Collider2D tubeExitCollider;
		public Collider2D bottomTubeExitCollider;
		public Collider2D startPositionTrigger;
		public GameObject biggestValueTrigger;
		public GameObject middleValueTrigger;
		public GameObject lowestValueTrigger;
		public Transform ballSpawnPosition;
		public Ball ballPrefab;
		public tk2dTextMesh numOfTriesNormal;
		public tk2dTextMesh numOfTriesActive;
		public tk2dTextMesh displayValueText;
		public int numOfTries = 3;

		protected float initStrength = 1000f;
		protected float maxStrength = 5000f;
		protected float deltaStrength = 2000f;
		protected float strength;
		protected Vector2 shootDirection = new Vector2(0f, 1f);
		protected float initPosition;
		protected bool buttonReleased = true;

		private Ball ball;
		private long win;

		public override void Awake()
		{
			base.Awake();
			Asserts();
			strength = initStrength;
		}

		public override void Start()
		{
			base.Start();
			ShowTries();
			HideSlots();
		}

		public override void OnEnable()
		{
			base.OnEnable();
			shootButton.OnDown += OnButtonDown;
			shootButton.OnUp += OnButtonUp;
		}

		public override void OnDisable()
		{
			base.OnDisable();
			shootButton.OnDown -= OnButtonDown;
			shootButton.OnUp -= OnButtonUp;
		}

		protected virtual void Asserts()
		{
		}

		private void OnButtonDown()
		{
			StartCoroutine(ButtonDown());
		}

		protected virtual IEnumerator ButtonDown()
		{
			buttonReleased = false;
			while (!buttonReleased && strength < maxStrength)
			{
				strength += Time.deltaTime * deltaStrength;
				yield return null;
			}
		}

		protected virtual void OnButtonUp()
		{
			if (numOfTries > 0 && shootButton.enabled)
			{
				buttonReleased = true;
				Shoot();
			}
		}

		// A ball leaving a value target; the subclass says what follows.
		public virtual void OnValueTriggered(Ball ball, GameObject trigger)
		{
		}

		// A ball entering a trigger; the subclass pays the value targets.
		public virtual void CheckTrigger(GameObject ball, GameObject trigger)
		{
		}

		protected virtual void ActivateButton()
		{
			shootButton.enabled = true;
		}

		protected virtual void DeactivateButton()
		{
			shootButton.enabled = false;
		}

		protected virtual void HideSlots()
		{
			ShowSlots(false, OnSlotsHidden);
		}

		protected void OnSlotsHidden()
		{
			SpawnBall();
		}

		protected void OnSlotsShown()
		{
			HideWindow();
		}

		private void SpawnBall()
		{
			ball = Instantiate(ballPrefab, ballSpawnPosition.position, Quaternion.identity);
			ball.bgp = this;
			ActivateButton();
		}

		// Sends the ball off with the charged strength and uses up a try.
		protected void Shoot()
		{
			DeactivateButton();
			numOfTries--;
			ShowTries();
			if (ball && ball.BallRigidbody)
				ball.BallRigidbody.velocity = shootDirection * strength / ball.BallRigidbody.mass;
			strength = initStrength;
		}

		// Pays mult times the bet; coinsCount is the number of coins that fly.
		public void ShowCoinEffect(GameObject go, int mult, int coinsCount)
		{
			win += mult * (long)gm.ActualBet;
			displayValueText.text = Utils.GetNumber(win, 9);
			CheckShowActualWin(win);
			if (coinEffect)
				Instantiate(coinEffect, go.transform.position, Quaternion.identity);
		}

		// The ball is back at the start: the next try, or the end of the game.
		public void ResetBall()
		{
			if (numOfTries > 0)
			{
				SpawnBall();
				return;
			}
			CheckAddCredits(win);
			ShowMachine(true, false, false, null);
			ShowSlots(true, OnSlotsShown, (int)winBonusTime);
		}

		private void ShowTries()
		{
			numOfTriesNormal.text = numOfTriesActive.text = numOfTries.ToString();
		}
	}
}
