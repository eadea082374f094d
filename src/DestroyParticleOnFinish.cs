using UnityEngine;

/// <summary>
/// Attach this script to a temporary particle system. When the particles are finished, the particle system will be destroyed/released automatically.
/// </summary>
/// <remarks>
/// Uses the pooling system.
/// </remarks>
public class DestroyParticleOnFinish : MonoBehaviour {
    private ParticleSystem m_ps;

    void Awake() {
        m_ps = GetComponent<ParticleSystem>();

        // Without a ParticleSystem there is nothing to wait for, so the object is released
        // straight away.
        if(m_ps == null) {
            M8.PoolController.ReleaseAuto(transform);
        }
    }
	
	void Update ()
    {
        //The IsAlive() method checks each of the particles and returns True if any are alive.
        //It is more efficient than doing this through scripting.
	    if (!m_ps.IsAlive())
        {
			// Runs as soon as IsAlive reports no living particles.
			M8.PoolController.ReleaseAuto(transform);
        }
	}
}
