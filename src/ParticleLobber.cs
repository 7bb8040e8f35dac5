/*
 * Holds a particle system plus sets of force and trajectory curves as an FXTrigger. It keeps the
 * system from emitting by itself: every time the component is enabled, emission is switched off
 * and its rate is set to zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleLobber : FXTrigger
{
	[SerializeField]private ParticleSystem m_particleSystem;

	[SerializeField]private AnimationCurve[] m_forceCurves;
	[SerializeField]private AnimationCurve[] m_trajectoryCurves;

	private AnimationCurve m_currentTrajectoryCurve;
	private AnimationCurve m_currentForceCurve;
	private Vector3 m_origin = Vector3.zero;
	private Vector3 m_target = Vector3.zero;

	private List<Particle> m_particleList = new List<Particle>();

	void OnEnable()
	{
		InitialiseParticles();
	}

	public override void TriggerEffect(Vector3 origin, Vector3 target, float time, ColorGroup.ColorSwatch fxColour, int associatedValue)	{}

	private void InitialiseParticles()
	{
		m_particleSystem.enableEmission = false;
		m_particleSystem.emissionRate = 0;
	}
}
