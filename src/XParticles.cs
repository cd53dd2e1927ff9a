/*
 * Pulls a swipe's particles toward a target collider and reports their arrival to that target's
 * goal. SetParticle sets colour, material and trigger collider, then starts emission. Each
 * LateUpdate moves the live particle part of the way to the target. StopParticle runs once when a
 * particle comes within 0.3 units, or when particles have been seen and none remain.
 */
using UnityEngine;

public class XParticles : MonoBehaviour
{
	private Vector3 TargetPositionOrthographic;
	public ParticleSystem system;
    private SpiritCollider spiritCollider { get; set; }
    public float speed;
	
	private bool updateParticles = true;

	public bool reached;

	/// <summary>
	/// This is a static one-element buffer shared by all instances, so GetParticles copies and
	/// steers at most one particle per system.
	/// </summary>
	private static ParticleSystem.Particle[] particles = new ParticleSystem.Particle[1];

    public ParticleSystem IceParticles;

    private bool gotCount;

    internal void SetParticle(SpiritCollider targ, Material mat, Color col)
	{
        reached = false;
        spiritCollider = targ;
        TargetPositionOrthographic = targ.transform.position;
        var main = system.main;
		main.startColor = new ParticleSystem.MinMaxGradient(col);
        var subEmitters = system.subEmitters;
        ParticleSystemRenderer renderer = system.GetComponent<ParticleSystemRenderer>();
        renderer.material = mat;
        system.trigger.SetCollider(0, targ._collider2d);
        system.Play();
		updateParticles = true;

	}



	void StopParticle()
	{
        reached = true;
        // Passes -1 to the target goal's UpdateGoalValueWobble each time a stop happens.
        spiritCollider._Goal.UpdateGoalValueWobble(-1);
        gotCount = false;

        system.Stop();
		system.SetParticles(particles, 0);
		updateParticles = false;
	}

	void LateUpdate()
		{
			if (updateParticles)
			{
			int count = system.GetParticles(particles);
			for (int i = 0; i < count; i++)
			{
				ParticleSystem.Particle iter = particles[i];
				float dist = Vector2.Distance(TargetPositionOrthographic, iter.position);

				if (dist > 0)
				{

					// The Lerp factor is deltaTime × speed, so at 60 fps with speed 6 each frame
					// covers 10% of the remaining distance.
					Vector3 newPos = Vector2.Lerp(iter.position, TargetPositionOrthographic, (Time.deltaTime * speed));
					newPos.z = this.transform.position.z;
					iter.position = newPos;
					particles[i] = iter;
				}

				if(! gotCount)
                {
					gotCount = true;
				}

                if (!reached && dist <= 0.3f)
                {

                    StopParticle();
                    // The cleared system is not written back, so the particle is gone.
                    return;
                }
            }

			// gotCount is set only once a particle has been seen, so a system that has not emitted
			// yet is not stopped on an empty frame.
			if(gotCount && !reached && count <= 0)
            {
				StopParticle();
            }
			

			// Writes the moved particle back so the system uses the new position.
			system.SetParticles(particles, count);
			}

        
    
    }

    internal void ActivateIcePS()
    {
        IceParticles.Play();
    }
}
