// Stand-in for UnityEngine's particles: ParticleSystem (state and a particle list, no simulation), legacy ParticleEmitter.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component {
		public struct Particle {
			public Vector3 position;
			public Color32 color;
			public float size;
		}

		List<Particle> m_particles = new List<Particle>();

		public float duration = 5f;
		public float time;
		public bool loop = true;
		public bool playOnAwake = true;
		public bool enableEmission = true;

		/// <summary>
		/// Play and Stop have empty bodies in this stub, so nothing is emitted or simulated, while
		/// in Unity they start and stop the system.
		/// </summary>
		public void Play(bool withChildren = true) { }
		public void Stop(bool withChildren = true) { }
		public void Clear(bool withChildren = true) { m_particles.Clear(); }

		public void SetParticles(Particle[] particles, int size) {
			m_particles.Clear();
			for (int i = 0; i < Math.Min(size, particles.Length); i++) m_particles.Add(particles[i]);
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
