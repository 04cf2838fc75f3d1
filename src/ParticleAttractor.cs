using UnityEngine;

/**
    ParticleAttractor.cs
    Purpose:    Attracts particles toward a position while changing emission rate.
*/

public class ParticleAttractor : MonoBehaviour
{
    public ParticleSystem               emitter;

    public bool                         attractParticles = true;

    public float                        minRateAtDistance = 5.0f;       // Distance magic numbers are fine. We are "Programming the future, today!"

    [SerializeField]
    private float                       minParticleRate = 5.0f;
    [SerializeField]
    private float                       maxRateAtDistance = 1.0f;
    [SerializeField]
    private float                       maxParticleRate = 10.0f;

	// Use this for initialization
	private void Start()
    {
        ImaginationSphere sphere = gameObject.GetComponent<ImaginationSphere>();
        if (sphere != null)
            emitter = sphere.summonedKeyParticles;

        emitter.enableEmission = false;
        emitter.Play();
    }
	
	// Update is called once per frame
	private void Update()
    {
        if (emitter == null) return;

        // This is a squared distance, so minRateAtDistance 5 and maxRateAtDistance 1 are compared
        // against squared units.
        float dist = (gameObject.transform.position - emitter.transform.position).sqrMagnitude;

        // Out of range or switched off, the emitter goes quiet and its rate drops back to the
        // minimum.
        if (!attractParticles || dist > minRateAtDistance)
        {
            if (emitter.enableEmission)
            {
                emitter.emissionRate = minParticleRate;
                emitter.enableEmission = false;
            }
            return;
        }

        if (!emitter.enableEmission) emitter.enableEmission = true;

        // - Lerp speed towards attractor, the closer to the attractor, the faster the attraction.
        emitter.gameObject.transform.LookAt(gameObject.transform.position);

        // linear interpolation for the particles when approaching, takes in account already emitted particles.

        ParticleSystem.Particle[] particles;

        if (dist <= maxRateAtDistance)
        {
            emitter.emissionRate = maxParticleRate;
            particles = new ParticleSystem.Particle[Mathf.FloorToInt(maxParticleRate)];
        }

        else
        {
            float rangeDistances    = minRateAtDistance - maxRateAtDistance;
            float rangeRates        = maxParticleRate - minParticleRate;
            float ratioRanges       = rangeRates / rangeDistances;

            // With the defaults, a squared distance of 3 gives 5 + (5 - 3) * (5 / 4) = 7.5 per
            // second.
            float calculatedRate    = minParticleRate + (minRateAtDistance - dist) * ratioRanges;

            // Because we use calculated rate to determine the amount of particles to grab, we clamp it before we set it for the emitter.
            emitter.emissionRate = calculatedRate < maxParticleRate ? calculatedRate : maxParticleRate;
            // The buffer uses the unclamped rate, so it can be larger than the emission rate that
            // was set.
            particles = new ParticleSystem.Particle[Mathf.FloorToInt(calculatedRate)];
        }

        if (particles.Length < emitter.particleCount)
            particles = new ParticleSystem.Particle[emitter.particleCount];

        int aliveCount = emitter.GetParticles(particles);

        // This is such a horrible conditional.
        for (int i = 0; i < aliveCount; i++)
        {
            float bordersDistance = (gameObject.transform.position - particles[i].position).sqrMagnitude;

            // Particles within a squared distance of 0.2 of the attractor are ended at once.
            if (bordersDistance <= 0.2f) // The magic distance where particles are fully vanished.
            {
                particles[i].remainingLifetime = 0;
            }
        }
        // Writes back only the slots GetParticles filled.
        emitter.SetParticles(particles, aliveCount);
    }
}
