using UnityEngine;

// One particle system of an effect: bursts, continuous emission and lifetime, reset between uses.
public class ParticleSystemHelper : MonoBehaviour
{
	[SerializeField] private ParticleSystem m_particleSystem;
	[SerializeField] private int m_burstAmount = 12;

	// No emission and no live particles, so nothing carries over from a previous use.
	public void Initialise()
	{
		m_particleSystem.enableEmission = false;
		m_particleSystem.Clear();
	}

	public void EmitParticlesBurst()
	{
		m_particleSystem.Emit(m_burstAmount);
	}

	public float GetParticlesLifeTime()
	{
		return m_particleSystem.startLifetime;
	}

	public void SetParticlesLifeTime(float lifeTime)
	{
		m_particleSystem.startLifetime = lifeTime;
	}

	public void StartParticleEmission()
	{
		m_particleSystem.enableEmission = true;
		m_particleSystem.Play(true);
	}

	public void StopParticleEmission()
	{
		m_particleSystem.enableEmission = false;
	}
}
