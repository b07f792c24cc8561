/*
 * Gives unscaled frame seconds, so timers keep running while timeScale is zero.
 */
using UnityEngine;

namespace SolvoTix
{
	// Clock that ignores Time.timeScale.
	[CSingleton(true)]
	public class CTimer : CSingleton<CTimer>
	{
		public float deltaTime
		{
			get { return Time.unscaledDeltaTime; }
		}
	}
}
