// Stand-in for UnityEngine's ParticleSystem (Unity engine API); its playback state only, no particles.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		public bool loop = true;
		public float startSize = 1f;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public int maxParticles = 1000;

		// The time that Simulate reached; playback itself is not simulated.
		public float time { get; private set; }
		public bool isPlaying { get; private set; }
		public bool isPaused { get; private set; }

		// A paused system resumes; a stopped one starts from 0.
		public void Play()
		{
			if (!isPaused && !isPlaying)
			{
				time = 0f;
			}
			isPlaying = true;
			isPaused = false;
		}

		public void Pause()
		{
			isPlaying = false;
			isPaused = true;
		}

		// Restarts and fast-forwards by t seconds, then stays paused there, as in Unity.
		public void Simulate(float t)
		{
			time = t;
			isPlaying = false;
			isPaused = true;
		}
	}
}
