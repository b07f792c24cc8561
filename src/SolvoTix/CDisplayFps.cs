using UnityEngine;
using UnityEngine.UI;

namespace SolvoTix {
	[RequireComponent(typeof(Text))]
	public class CDisplayFps : MonoBehaviour {

	    /// <summary>
	    /// The tooltips are written in Slovak, and these fields are never read by the empty
	    /// methods.
	    /// </summary>
	    [SerializeField][Tooltip("Ako casto sa bude aktualizovat text")]
	    float updateTime = 0.5f;
        [SerializeField][Tooltip("Ci sa ma skript zapnut automaticky")]
	    bool autoStart = true;

		public void EnableCounter() {
		}

		public void DisableCounter() {

		}
	}
}
