// Stand-in for Unity's AudioSource (UnityEngine): plays nothing but keeps its clip, settings and playing state on game time,
// and logs each clip it starts and each loop it stops.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float spatialBlend;
		public float minDistance = 1f;
		public float maxDistance = 500f;

		[System.NonSerialized]
		private bool playing;
		[System.NonSerialized]
		private float startTime;

		// A non-looping clip ends after its length of game time.
		public bool isPlaying
		{
			get { return playing && (loop || clip == null || Time.time < startTime + clip.length); }
		}

		public void Play()
		{
			playing = true;
			startTime = Time.time;
			Debug.Log("Audio: play " + ClipName + (loop ? " (loop)" : ""));
		}

		public void Stop()
		{
			if (isPlaying && loop) Debug.Log("Audio: stop " + ClipName);
			playing = false;
		}

		private string ClipName { get { return clip != null ? clip.name : "no clip"; } }

		// Makes a "One shot audio" object at the point with a source playing the clip, removed when the clip ends.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.spatialBlend = 1f;
			source.Play();
			Object.Destroy(go, clip != null ? clip.length : 0f);
		}
	}
}
