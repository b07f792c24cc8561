// Stand-in for UnityEngine's AudioSource (Unity engine API): nothing is heard; it keeps whether it plays.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public float volume = 1f;

		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }

		public void Stop() { isPlaying = false; }
	}
}
