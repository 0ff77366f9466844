// Stand-in for Unity's audio: clips are blank placeholders; a source keeps its clip, volume and play state.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>A blank clip lasts one second.</summary>
		public float length => 1f;
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		float startTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		public bool isPlaying => playing && clip != null && (loop || Time.time - startTime < clip.length / Mathf.Max(pitch, 0.01f));

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}

		public void Stop() => playing = false;
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
