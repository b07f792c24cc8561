// Stand-in for Unity's audio: clips know their length, a source plays one clip (nothing is heard).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;

		public void Play() { }

		public void Stop() { }
	}
}
