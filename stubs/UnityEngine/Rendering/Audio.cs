// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener): what is set and what plays read back; no sound is made.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public sealed class AudioClip : Object
	{
		internal AudioClip() { }
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		// In seconds; 0 for a blank placeholder, whose length is unknown.
		public float length => frequency > 0 ? (float)samples / frequency : 0f;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
	}

	public class AudioBehaviour : Behaviour { }

	public sealed class AudioSource : AudioBehaviour
	{
		bool m_Playing, m_Paused;
		float m_Start, m_PausedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public AudioRolloffMode rolloffMode { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		// The last clip given to PlayOneShot.
		public AudioClip lastOneShot { get; private set; }

		void OnEnable() { if (playOnAwake && clip != null && !m_Playing) Play(); }
		void OnDisable() => m_Playing = false;

		// Playing until the clip's end, unless it loops or its length is unknown (a blank clip): then until stopped.
		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Paused || clip == null) return false;
				return loop || clip.length <= 0 || time < clip.length;
			}
		}

		public float time
		{
			get => !m_Playing ? 0f : ((m_Paused ? m_PausedAt : Time.time) - m_Start) * pitch;
			set => m_Start = (m_Paused ? m_PausedAt : Time.time) - (pitch == 0 ? 0 : value / pitch);
		}

		public void Play()
		{
			if (!isActiveAndEnabled) return;
			m_Playing = true; m_Paused = false; m_Start = Time.time;
		}
		public void Stop() { m_Playing = false; m_Paused = false; }
		public void Pause() { if (m_Playing && !m_Paused) { m_Paused = true; m_PausedAt = Time.time; } }
		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (isActiveAndEnabled) lastOneShot = clip; }
	}

	public sealed class AudioListener : AudioBehaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
