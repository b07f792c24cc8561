using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SolvoTix {
	[RequireComponent(typeof(Text))]
	public class CDisplayFps : MonoBehaviour {

	    /// <summary>
	    /// The tooltips are written in Slovak.
	    /// </summary>
	    [SerializeField][Tooltip("Ako casto sa bude aktualizovat text")]
	    float updateTime = 0.5f;
        [SerializeField][Tooltip("Ci sa ma skript zapnut automaticky")]
	    bool autoStart = true;

		private Coroutine counter;

		void Start() {
			if (autoStart)
				EnableCounter();
		}

		public void EnableCounter() {
			DisableCounter();
			counter = StartCoroutine(Count());
		}

		public void DisableCounter() {
			if (counter != null)
				StopCoroutine(counter);
			counter = null;
		}

		// Every updateTime seconds the text shows the frames per second counted over that time.
		private IEnumerator Count() {
			Text text = GetComponent<Text>();
			while (true) {
				int frames = 0;
				float elapsed = 0;
				while (elapsed < updateTime) {
					yield return null;
					frames++;
					elapsed += Time.unscaledDeltaTime;
				}
				text.text = Mathf.RoundToInt(frames / elapsed) + " fps";
			}
		}
	}
}
