/*
 * A free-coins window that stacks its offer rows from top to bottom each time it opens, putting
 * unclaimed offers above claimed ones. When it closes, it saves PlayerPrefs and refreshes the
 * HomeController's credit display.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Prime31;

namespace RenteNix {
	public class FreeCoinsWindow : Window {
		[Space(10)]
		public List<FreeCoinsItem> items = new List<FreeCoinsItem>();

		private float yDiff = 120;
		private float yStart = 50;

		public override void OnShowWindowStart() {
			
			base.OnShowWindowStart();

			// Rows are placed 120 units apart starting at 170: the first at 170, the next at 50,
			// then -70, and so on. A row that CheckShow hides takes no slot.
			var pos = yStart + yDiff;
			foreach(var item in items) {
				if (!item.IsDone()) { 
					if (item.CheckShow()) {
						item.gameObject.SetLocalPositionY(pos);
						pos -= yDiff;
					}
				}
			}

			// The second pass continues from the current position, so claimed rows follow below
			// the unclaimed ones.
			foreach(var item in items) {
				if (item.IsDone()) { 
					if (item.CheckShow()) {
						item.gameObject.SetLocalPositionY(pos);
						pos -= yDiff;
					}
				}
			}
		}

		public override void OnStartWindowHide() {
			// Writes the claim records saved by the items to disk before the window goes away.
			PlayerPrefs.Save();

			// update HomeController's credits for instant refresh when closing window
			var hcGO = GameObject.FindGameObjectWithTag("homeController");
			if (hcGO) {
				var hc = hcGO.GetComponent<HomeController>();
				if (hc) {
					hc.RefreshCredits();
					hc = null;
				}
				hcGO = null;
			}
		}
	}
}
