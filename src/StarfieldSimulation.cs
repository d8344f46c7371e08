/*
 * Keeps a cloud of particles filling a cube around the emitter. At start and after each level
 * load, it emits particles and scatters them evenly within maxRange of the emitter on each axis.
 * In every LateUpdate, a particle that has drifted outside on an axis is wrapped to the opposite
 * side, so the field follows the emitter without leaving gaps.
 */
using UnityEngine;

public class StarfieldSimulation : MonoBehaviour {
	public float maxRange;
	// Use this for initialization
	void Start () {
		PrePositionParticles();
	}
	
	void OnLevelWasLoaded()
	{
		PrePositionParticles();
	}
	
	void PrePositionParticles()
	{
		particleEmitter.Emit();
		// The particles array is a copy, so changes only take effect when it is assigned back
		// below.
		Particle[] particles = particleEmitter.particles;
		for(int i = 0; i < particles.Length; i++)
		{
			particles[i].position = particleEmitter.transform.position + new Vector3(Random.Range(-maxRange,maxRange),Random.Range(-maxRange,maxRange),Random.Range(-maxRange,maxRange));
					
		}
		particleEmitter.particles = particles;
	}
	
	void LateUpdate()
	{
		Particle[] particles = particleEmitter.particles;
		for(int i = 0; i  < particles.Length; i++)
		{
			Vector3 diff = particles[i].position - particleEmitter.transform.position;
			
			// Shifts the particle by a full cube width: with maxRange 100, a star 110 ahead on x
			// moves to -90. Each axis is tested against the offset measured before any shift.
			if(diff.x > maxRange)
				particles[i].position = new Vector3(particles[i].position.x - (2 * maxRange), particles[i].position.y, particles[i].position.z);
			else if(diff.x < -maxRange)
				particles[i].position = new Vector3(particles[i].position.x + (2 * maxRange), particles[i].position.y, particles[i].position.z);
			
			if(diff.y > maxRange)
				particles[i].position = new Vector3(particles[i].position.x, particles[i].position.y - (2 * maxRange), particles[i].position.z);
			else if(diff.y < -maxRange)
				particles[i].position = new Vector3(particles[i].position.x, particles[i].position.y + (2 * maxRange), particles[i].position.z);
			
			if(diff.z > maxRange)
				particles[i].position = new Vector3(particles[i].position.x, particles[i].position.y, particles[i].position.z - (2 * maxRange));
			else if(diff.z < -maxRange)
				particles[i].position = new Vector3(particles[i].position.x, particles[i].position.y, particles[i].position.z + (2 * maxRange));
			
			
		}
		particleEmitter.particles = particles;
	}
}
