using UnityEngine;

namespace RenteNix
{
	// The glow behind a bonus win; the panels hold it as scene art.
	public class WinBonusEffect : MonoBehaviour
	{
	}
}
