/*
 * Pulls particles of the referenced system toward this object once each particle is older than
 * attractionTime, either by moving them directly or by adding velocity, and shortens the remaining
 * life of those that arrive. LateUpdate reads the live particles into a reused buffer, edits them
 * and writes the same count back.
 */
using UnityEngine;

public class ParticlesAttractor : MonoBehaviour {

	public ParticleSystem pSys;
	public float attractionTime;
	public float attraction=2f;

	public AttractorMode attractorMode;
	public enum AttractorMode
	{
		Velocity,
		Force
	}

	public bool worldSpaceParticles;

	ParticleSystem.Particle[] m_Particles;

	void LateUpdate()
	{
		if (pSys==null)
		{
			return;
		}

		InitializeIfNeeded();

		// GetParticles is allocation free because we reuse the m_Particles buffer between updates
		if (m_Particles.Length==0)
		{
			return;
		}

		int numParticlesAlive = pSys.GetParticles(m_Particles);

		Vector3 attractorPos=transform.position;
		if (!worldSpaceParticles)
		{
			// Local-space particles store positions relative to the system's transform, so the
			// target is converted into that frame.
			attractorPos = pSys.transform.InverseTransformPoint(attractorPos);
		}

		// Change only the particles that are alive
		switch (attractorMode)
		{
			case AttractorMode.Velocity:

				for (int i = 0; i < numParticlesAlive; i++)
				{
					// Age is start lifetime minus remaining lifetime; for example, start 5 and
					// remaining 3.5 give age 1.5, which is attracted only if attractionTime is
					// below 1.5.
					float particleLifetime=m_Particles[i].startLifetime-m_Particles[i].lifetime;
					
					if (particleLifetime>attractionTime)
					{
						m_Particles[i].position = Vector3.MoveTowards(m_Particles[i].position, attractorPos, Time.deltaTime * attraction);
						// Within 0.1 units (0.01 squared) the remaining life is cut to a tenth on
						// each frame, so captured particles die quickly; Force mode instead uses
						// 0.3 units and a factor of 0.3.
						if ((m_Particles[i].position-attractorPos).sqrMagnitude<0.01f)
						{
							m_Particles[i].lifetime*=0.1f;
						}
					}
				}

				break;

			case AttractorMode.Force:

				for (int i = 0; i < numParticlesAlive; i++)
				{
					float particleLifetime=m_Particles[i].startLifetime-m_Particles[i].lifetime;
					
					if (particleLifetime>attractionTime)
					{
						m_Particles[i].velocity+= (attractorPos-m_Particles[i].position).normalized*attraction*Time.deltaTime;
						if ((m_Particles[i].position-attractorPos).sqrMagnitude<0.09f)
						{
							m_Particles[i].lifetime*=0.3f;
						}
					}
				}

			break;
		}

		pSys.SetParticles(m_Particles, numParticlesAlive);
	}
	
	void InitializeIfNeeded()
	{
		if (m_Particles == null || m_Particles.Length < pSys.maxParticles)
			m_Particles = new ParticleSystem.Particle[pSys.maxParticles];
	}

}
