using System;
using UnityEngine;

namespace RenteNix
{
	// A list that the player drags up and down within its range; OnUpdatePosition hears the share scrolled (0..1).
	public class DragObject : MonoBehaviour
	{
		public Action<float> OnUpdatePosition;

		private float minY;
		private float maxY;
		private bool dragging;
		private float lastMouseY;

		// Takes where the list is as its start.
		public void InitPositionToMax()
		{
			minY = maxY = transform.localPosition.y;
		}

		// The list can move from start up to start + range; returns the range.
		public float InitDrag(float range, float start = 0f)
		{
			minY = start;
			maxY = start + Mathf.Max(range, 0f);
			return maxY - minY;
		}

		public void SetSliderToPosition(float pc)
		{
			pc = Mathf.Clamp01(pc);
			gameObject.SetLocalPositionY(Mathf.Lerp(minY, maxY, pc));
			if (OnUpdatePosition != null)
				OnUpdatePosition(pc);
		}

		void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				dragging = true;
				lastMouseY = Input.mousePosition.y;
			}
			else if (!Input.GetMouseButton(0))
			{
				dragging = false;
			}
			if (!dragging || maxY <= minY)
				return;
			float y = Mathf.Clamp(transform.localPosition.y + Input.mousePosition.y - lastMouseY, minY, maxY);
			lastMouseY = Input.mousePosition.y;
			SetSliderToPosition((y - minY) / (maxY - minY));
		}
	}
}
