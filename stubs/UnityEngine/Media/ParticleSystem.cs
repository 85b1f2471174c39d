// Stand-in for Unity's ParticleSystem (UnityEngine): emits nothing; Play makes it "playing" for its duration of game time and
// logs the effect's name.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration = 1f;

		[System.NonSerialized]
		private bool playing;
		[System.NonSerialized]
		private float startTime;

		public bool isPlaying { get { return playing && Time.time < startTime + duration; } }

		public void Play()
		{
			playing = true;
			startTime = Time.time;
			Debug.Log("Effect: play " + name);
		}

		public void Stop() { playing = false; }
	}
}
