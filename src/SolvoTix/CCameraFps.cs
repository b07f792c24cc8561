/*
 * An empty MonoBehaviour component that declares no fields or behaviour.
 */
using UnityEngine;

namespace SolvoTix {
	public class CCameraFps : MonoBehaviour {
	}
}
