using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RenteNix
{
	// The hunt: the machine's symbols move along their lane, each at its ItemInfo's pace; each shot
	// of the gun hits the aimed symbol with its probability and wins its coins times the bet.
	public class BonusGameHunt : WindowGame
	{
		[Header("Hunt")]
		public GameObject gun;
		public GameObject infoArrows;
		public GameObject info1;
		public GameObject info2;
		public GameObject info3;
		public List<tk2dSprite> items = new List<tk2dSprite>();
		public float moveTime = 0.5f;
		public float probability = 0.5f;
		public int coins = 10;
		public float moveStep = 20f;
		public float laneWidth = 600f;
		public int shots = 3;

		protected float slotsOffset;
		protected Action OnWindowActionEnd;

		private ItemInfo[] infos;
		private bool canShoot;
		private long win;

		public override void Start()
		{
			base.Start();
			if (slots)
				slots.SetLocalPositionY(slotsOffset);
			SetHidden();
			infos = new ItemInfo[items.Count];
			for (int i = 0; i < items.Count; i++)
				infos[i] = GetItemInfo(new SlotItemInfo { spriteName = items[i].CurrentSprite != null ? items[i].CurrentSprite.name : null });
		}

		// Hides the gun until the intro has ended.
		protected virtual void SetHidden()
		{
			gun.SetActive(false);
		}

		protected virtual ItemInfo GetItemInfo(SlotItemInfo slotItemInfo)
		{
			return new ItemInfo { moveTime = moveTime, probability = probability };
		}

		public override void OnShowDone()
		{
			base.OnShowDone();
			OnWindowActionEnd = StartMoving;
			Show(true, null);
		}

		// The intro; the base has none.
		protected virtual void Show(bool show, Action OnEnd)
		{
			if (OnWindowActionEnd != null)
				OnWindowActionEnd();
			CheckSimulation();
			if (OnEnd != null)
				OnEnd();
		}

		private void StartMoving()
		{
			for (int i = 0; i < items.Count; i++)
				StartCoroutine(Move(items[i].transform, infos[i]));
		}

		// One step per moveTime; past the lane's end the symbol comes back at its start.
		private IEnumerator Move(Transform t, ItemInfo info)
		{
			while (true)
			{
				yield return new WaitForSeconds(info.moveTime);
				Vector3 p = t.localPosition;
				p.x += moveStep;
				if (p.x > laneWidth * 0.5f)
					p.x -= laneWidth;
				t.localPosition = p;
			}
		}

		// The intro is over: the gun is ready.
		protected void CheckSimulation()
		{
			gun.SetActive(true);
			canShoot = true;
		}

		public void Shoot(int index)
		{
			if (!canShoot || shots <= 0 || !items[index].gameObject.activeSelf)
				return;
			shots--;
			if (UnityEngine.Random.value < infos[index].probability)
			{
				items[index].gameObject.SetActive(false);
				win += coins * (long)gm.ActualBet;
				CheckShowActualWin(win);
			}
			if (shots == 0)
			{
				canShoot = false;
				CheckAddCredits(win);
				LeanTween.delayedCall(winBonusTime, HideWindow);
			}
		}
	}
}
