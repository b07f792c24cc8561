using UnityEngine;

namespace SolvoTix
{
	// Base of the HUD that shows damage (pain) effects.
	public abstract class CPainHudBase : MonoBehaviour
	{
	}
}
