using System;
using UnityEngine;

namespace RenteNix
{
	// A list that scrolls vertically: its rows are children; it tells OnUpdatePosition the share scrolled (0..1).
	public class DragObject : MonoBehaviour
	{
		public Action<float> OnUpdatePosition;

		private float startY;
		private float range;

		public void InitPositionToMax()
		{
			startY = transform.localPosition.y;
		}

		// Takes the visible height (and an offset of the first row); returns how far the list scrolls.
		public float InitDrag(float visibleHeight, float offset = 0f)
		{
			float min = 0f, max = 0f;
			foreach (Transform child in transform)
			{
				min = Mathf.Min(min, child.localPosition.y);
				max = Mathf.Max(max, child.localPosition.y);
			}
			range = Mathf.Max(0f, max - min - visibleHeight + offset);
			return range;
		}

		public void SetSliderToPosition(float pc)
		{
			pc = Mathf.Clamp01(pc);
			gameObject.SetLocalPositionY(startY + pc * range);
			if (OnUpdatePosition != null)
				OnUpdatePosition(pc);
		}
	}
}
