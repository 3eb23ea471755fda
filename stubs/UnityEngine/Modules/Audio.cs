// A stand-in for the Unity engine (not Unity itself): audio sources hold their clip and settings and keep
// play time with the engine clock; no sound is made.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
		public int channels { get; internal set; } = 1;
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_Start;
		float m_OneShotEnd = float.NegativeInfinity;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public int priority { get; set; } = 128;

		/// <summary>
		/// A zero or negative pitch gives length 0, so a non-looping source stops at once here.
		/// Unity plays a negative pitch in reverse.
		/// </summary>
		float Length { get { return clip != null && pitch > 0f ? clip.length / pitch : 0f; } }

		// 再生中: ループ中か、曲の長さが過ぎていないか
		public bool isPlaying
		{
			get
			{
				if (Time.time < m_OneShotEnd) return true;
				return m_Playing && clip != null && (loop || Time.time - m_Start < Length);
			}
		}

		public float time
		{
			get
			{
				if (!m_Playing || clip == null) return 0f;
				float t = (Time.time - m_Start) * pitch;
				return loop && clip.length > 0f ? t % clip.length : Mathf.Min(t, clip.length);
			}
			set { m_Start = Time.time - (pitch > 0f ? value / pitch : 0f); }
		}

		public void Play() { m_Playing = true; m_Start = Time.time; }
		public void Play(ulong delay) { m_Playing = true; m_Start = Time.time + delay / 44100f; }
		public void Stop() { m_Playing = false; m_OneShotEnd = float.NegativeInfinity; }
		public void Pause() { m_Playing = false; }

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			float end = Time.time + (pitch > 0f ? clip.length / pitch : 0f);
			if (end > m_OneShotEnd) m_OneShotEnd = end;
		}
	}
}
