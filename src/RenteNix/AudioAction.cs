/*
 * Public play and stop methods, such as for UI events, that take a named clip from the
 * SoundManager singleton and play it once or looping on the object's AudioSource.
 */
using UnityEngine;
using SolvoTix;

namespace RenteNix
{
	// Plays the sound manager's clips on the object's AudioSource.
	public class AudioAction : MonoBehaviour
	{
		public void PlayClip(string clipName)
		{
			Play(clipName, false);
		}

		public void PlayClipLoop(string clipName)
		{
			Play(clipName, true);
		}

		public void Stop()
		{
			GetComponent<AudioSource>().Stop();
		}

		private void Play(string clipName, bool loop)
		{
			// Needs an AudioSource on the same object.
			AudioSource source = GetComponent<AudioSource>();
			source.clip = CSingleton<SoundManager>.Instance.GetClip(clipName);
			source.loop = loop;
			source.Play();
		}
	}
}
