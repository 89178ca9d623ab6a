// Stand-in for the Unity engine: ParticleSystem and its Particle (always playing: Emit and the emission rate add particles
// that age each frame; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float remainingLifetime { get; set; }
			public float startLifetime { get; set; }

			[Obsolete("Please use Particle.remainingLifetime instead.")]
			public float lifetime { get { return remainingLifetime; } set { remainingLifetime = value; } }
		}

		public int maxParticles { get; set; } = 1000;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float emissionRate { get; set; } = 10f;
		bool m_Emission = true;
		[NonSerialized] float m_EmitDue;
		[NonSerialized] List<Particle> m_Particles = new List<Particle>();

		[Obsolete("enableEmission property is deprecated. Use emission.enabled instead.")]
		public bool enableEmission { get { return m_Emission; } set { m_Emission = value; } }

		/// <summary>
		/// Always false, and Play does nothing, because this stub is always playing. Unity reports
		/// whether the system is stopped.
		/// </summary>
		public bool isStopped { get { return false; } }

		public void Play() { }
		public void Clear() { m_Particles.Clear(); }

		/// <summary>
		/// Every particle starts at the transform and moves along forward at startSpeed, with no
		/// shape or randomness, unlike Unity's default emission shape.
		/// </summary>
		public void Emit(int count)
		{
			Vector3 at = transform.position;
			Vector3 velocity = transform.forward * startSpeed;
			for (int i = 0; i < count && m_Particles.Count < maxParticles; i++)
				m_Particles.Add(new Particle { position = at, velocity = velocity, remainingLifetime = startLifetime, startLifetime = startLifetime });
		}

		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, m_Particles.Count);
			m_Particles.CopyTo(0, particles, 0, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			m_Particles.Clear();
			for (int i = 0; i < size && i < particles.Length && m_Particles.Count < maxParticles; i++)
				if (particles[i].remainingLifetime > 0f)
					m_Particles.Add(particles[i]);
		}

		internal static void UpdateAll(float dt)
		{
			if (dt <= 0f)
				return;
			foreach (ParticleSystem p in new List<ParticleSystem>(Engine.All<ParticleSystem>()))
			{
				p.Age(dt);
				if (p.m_Emission)
					p.EmitOverTime(dt);
			}
		}

		void EmitOverTime(float dt)
		{
			m_EmitDue += emissionRate * dt;
			int n = (int)m_EmitDue;
			m_EmitDue -= n;
			Emit(n);
		}

		void Age(float dt)
		{
			for (int i = m_Particles.Count - 1; i >= 0; i--)
			{
				Particle q = m_Particles[i];
				q.remainingLifetime -= dt;
				if (q.remainingLifetime <= 0f)
				{
					m_Particles.RemoveAt(i);
					continue;
				}
				q.position += q.velocity * dt;
				m_Particles[i] = q;
			}
		}
	}
}
