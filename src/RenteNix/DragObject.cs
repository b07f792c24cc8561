using UnityEngine;

namespace RenteNix
{
	// A list that the player drags up and down within its range.
	public class DragObject : MonoBehaviour
	{
		private float minY;
		private float maxY;
		private bool dragging;
		private float lastMouseY;

		// The list can move from start up to start + range; returns the range.
		public float InitDrag(float range, float start)
		{
			minY = start;
			maxY = start + Mathf.Max(range, 0f);
			return maxY - minY;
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
			if (!dragging)
				return;
			Vector3 p = transform.localPosition;
			p.y = Mathf.Clamp(p.y + Input.mousePosition.y - lastMouseY, minY, maxY);
			transform.localPosition = p;
			lastMouseY = Input.mousePosition.y;
		}
	}
}
