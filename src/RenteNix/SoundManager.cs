using System.Collections.Generic;
using SolvoTix;
using UnityEngine;

namespace RenteNix
{
	// The game's sound clips by name.
	public class SoundManager : CSingleton<SoundManager>
	{
		public List<AudioClip> clips = new List<AudioClip>();

		public AudioClip GetClip(string clipName)
		{
			return clips.Find(c => c.name == clipName);
		}

		// Seconds; 0 for an unknown clip.
		public float GetClipLength(string clipName)
		{
			AudioClip clip = GetClip(clipName);
			return clip != null ? clip.length : 0f;
		}
	}
}
