// A stand-in for the Unity engine (not Unity itself): particle systems hold their settings and keep play
// time with the engine clock; no particle is simulated or drawn.
namespace UnityEngine
{
	public class ParticleSystemRenderer : Renderer { }

	public class ParticleSystem : Component
	{
		bool m_Playing;
		bool m_Paused;
		float m_Start;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startRotation { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public float playbackSpeed { get; set; } = 1f;

		float Elapsed { get { return (Time.time - m_Start) * playbackSpeed; } }

		// 再生中: ループか、遅延 + 期間 + 寿命が過ぎていない間
		public bool isPlaying { get { return m_Playing && !m_Paused && (loop || Elapsed < startDelay + duration + startLifetime); } }
		public bool isStopped { get { return !isPlaying && !m_Paused; } }
		public float time
		{
			get { return m_Playing ? Mathf.Max(0f, Elapsed - startDelay) % Mathf.Max(duration, 0.0001f) : 0f; }
			set { m_Start = Time.time - (value + startDelay) / (playbackSpeed != 0f ? playbackSpeed : 1f); }
		}
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			// Since nothing is simulated, this follows the isPlaying timer. Unity stays alive
			// while any emitted particle remains.
			if (isPlaying) return true;
			if (withChildren) foreach (ParticleSystem c in GetComponentsInChildren<ParticleSystem>()) if (c != this && c.isPlaying) return true;
			return false;
		}

		ParticleSystem[] Targets(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Targets(withChildren))
			{
				if (p.m_Paused) { p.m_Start = Time.time - (p.m_PausedAt - p.m_Start); p.m_Paused = false; }
				else if (!p.isPlaying) p.m_Start = Time.time;
				p.m_Playing = true;
			}
		}
		float m_PausedAt;
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem p in Targets(withChildren)) if (p.isPlaying) { p.m_Paused = true; p.m_PausedAt = Time.time; }
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Targets(withChildren)) { p.m_Playing = false; p.m_Paused = false; } }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (ParticleSystem p in Targets(withChildren)) p.m_Particles = new Particle[0]; }
		public void Simulate(float t) { Simulate(t, true); }
		public void Simulate(float t, bool withChildren)
		{
			foreach (ParticleSystem p in Targets(withChildren)) { p.m_Playing = true; p.m_Paused = true; p.m_PausedAt = Time.time; p.m_Start = Time.time - t; }
		}
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float lifetime { get; set; }
		}

		Particle[] m_Particles = new Particle[0];
		public void SetParticles(Particle[] particles, int size)
		{
			int n = particles != null ? Mathf.Clamp(size, 0, particles.Length) : 0;
			m_Particles = new Particle[n];
			if (n > 0) System.Array.Copy(particles, m_Particles, n);
		}
		/// <summary>
		/// Emit adds nothing in this stub and leaves the stored particles unchanged. Unity emits
		/// count particles at once.
		/// </summary>
		public void Emit(int count) { }

	}
}
