/*
 * Pairs a tooltip's text with a float time value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolvoTix {
	public struct STooltipData {
		public string text;
		public float time;

		public STooltipData(string pText, float pTime) {
			text = pText;
			time = pTime;
		}
	}
}
