// Stand-in for UnityEngine.AudioSource, AudioClip, AudioListener and AudioLowPassFilter (engine stand-in, headless): keep what they are given, play nothing.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal AudioClip() { }
	}

	public class AudioListener : Behaviour { }

	public class AudioLowPassFilter : Behaviour { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public float minDistance { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }

		/// <summary>True from Play until Stop: nothing is heard, so nothing ends by itself.</summary>
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
