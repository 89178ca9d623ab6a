/*
 * Makes live particles follow a separate simulation transform: each LateUpdate maps every live
 * particle through last frame's world-to-local matrix and the transform's current placement, then
 * adds the displacement as velocity. While enabled, it also listens for a UniverseOffset message
 * and shifts each live particle by the given offset.
 */
using UnityEngine;

// Makes shuriken particle system alway seen in local space, ie: don't follow the GO manipulation/translations.
// This way you can move the particles emitter around, without have the shurikens loosing their stuff.
[RequireComponent(typeof(ParticleSystem))]
public class ParticlesController : MonoBehaviour 
{

	Transform simulationTransform;
	public Transform SimulationTransform{
		get
		{
			return simulationTransform;
		}
		set 
		{
			simulationTransform=value;
			if (value!=null)
			{
				// Capturing the matrix here means the first LateUpdate measures movement from the
				// moment of assignment.
				simulationWorldToLocalMatrix= simulationTransform.worldToLocalMatrix;
			}
		}
	}
	
	Matrix4x4 simulationWorldToLocalMatrix;
	
	ParticleSystem controlledParticleSystem;

	/// <summary>
	/// GetParticles fills at most this many entries, so any particles beyond 1000 are neither read
	/// nor written back.
	/// </summary>
	ParticleSystem.Particle[] particles=new ParticleSystem.Particle[1000];
	
	void Start()
	{
		controlledParticleSystem=GetComponent<ParticleSystem>();
	}
	
	void OnEnable()
	{
		Messenger.AddListener<Vector3>(this.gameObject,"UniverseOffset",this.OnUniverseOffset);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener<Vector3>(this.gameObject,"UniverseOffset",this.OnUniverseOffset);
	}
	
	void LateUpdate()
	{
		if(Time.deltaTime>0f && simulationTransform!=null)
		{
				// Recalculate particle position to keep global space parameters.
				int numParticlesAlive = controlledParticleSystem.GetParticles(particles);
			
				for (int i = 0; i < numParticlesAlive; i++) 
				{
					float normalizedTimeToLive=particles[i].lifetime/particles[i].startLifetime;

					Vector3 shiftedPosition=simulationWorldToLocalMatrix.MultiplyPoint3x4(particles[i].position);
					shiftedPosition=simulationTransform.TransformPoint(shiftedPosition);

					// Displacement over deltaTime is the velocity that covers it in one frame,
					// scaled by remaining life; a half-life particle shifted 2 units over 0.02 s
					// gains 50 units/s.
					particles[i].velocity+= normalizedTimeToLive*(shiftedPosition-particles[i].position)/Time.deltaTime;
				}
				controlledParticleSystem.SetParticles(particles, numParticlesAlive);

				// Stored after the loop so the next frame measures movement since this one.
				simulationWorldToLocalMatrix=simulationTransform.worldToLocalMatrix;
		}
	}

	void OnUniverseOffset(Vector3 offset)
	{
		int numParticlesAlive = controlledParticleSystem.GetParticles(particles);
		
		for (int i = 0; i < numParticlesAlive; i++) 
		{
			particles[i].position += offset;
		}
		controlledParticleSystem.SetParticles(particles, numParticlesAlive);
	}
}
