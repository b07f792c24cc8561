using UnityEngine;

namespace RenteNix
{
	// The scroll bar beside a list: its knob runs from the top (0) to the bottom (1).
	public class Slider : MonoBehaviour
	{
		public void InitPositionToMax()
		{
		}
	}
}
