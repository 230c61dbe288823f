// Stand-in for UnityEngine's particles: ParticleSystem (state and a particle list, no simulation), legacy ParticleEmitter.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component {
		public struct Particle {
			public Vector3 position;
			public Vector3 velocity;
			public Color32 color;
			public float size;
			public float rotation;
			public float lifetime;
			public float startLifetime;
		}

		List<Particle> m_particles = new List<Particle>();
		int m_state;	// 0 never played or stopped: follows playOnAwake; 1 playing; 2 paused; 3 stopped

		public float duration = 5f;
		public float time;
		public bool loop = true;
		public bool playOnAwake = true;
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public Color startColor = Color.white;
		public float startSize = 1f;
		public float startSpeed = 5f;
		public float startLifetime = 5f;

		public bool isPlaying { get { return m_state == 1 || (m_state == 0 && playOnAwake && gameObject.activeInHierarchy); } }
		public bool isPaused { get { return m_state == 2; } }
		public bool isStopped { get { return !isPlaying && !isPaused; } }
		public int particleCount { get { return m_particles.Count; } }

		public void Play(bool withChildren = true) { m_state = 1; }
		public void Stop(bool withChildren = true) { m_state = 3; }
		public void Pause(bool withChildren = true) { m_state = 2; }
		public void Clear(bool withChildren = true) { m_particles.Clear(); }

		public void Emit(int count) {
			for (int i = 0; i < count; i++) {
				Particle p = new Particle();
				p.position = transform.position;
				p.color = startColor;
				p.size = startSize;
				p.lifetime = p.startLifetime = startLifetime;
				m_particles.Add(p);
			}
		}

		public void SetParticles(Particle[] particles, int size) {
			m_particles.Clear();
			for (int i = 0; i < Math.Min(size, particles.Length); i++) m_particles.Add(particles[i]);
		}

		public int GetParticles(Particle[] particles) {
			int n = Math.Min(particles.Length, m_particles.Count);
			for (int i = 0; i < n; i++) particles[i] = m_particles[i];
			return n;
		}
	}

	public class ParticleSystemRenderer : Renderer { }

	// Unity 4's legacy emitter: holds its switches.
	public class ParticleEmitter : Component {
		bool m_enabled = true;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool emit = true;
	}
}
