/*
 * Flies a bolt from an origin to a target over a given time. TriggerEffect resets the particles,
 * applies colour and value through the property setters, picks random force, trajectory and
 * optional scale curves, and then starts Effect. Effect bursts the charge-up and core particles
 * and waits out the charge-up. Each frame it then moves the anim node by the curves, and on
 * arrival it bursts the hit particles, posts the land audio event and, after a delay, returns
 * itself to the pool. InitialiseParticles runs on enable, on trigger and before the return, so a
 * reused bolt starts at unit scale with no scale curve.
 */
using ZalviZo;
using System.Collections;
using UnityEngine;
using WingroveAudio;


public class FXEnergyBolt : FXTrigger
{
    private Vector3 m_origin;
    private Vector3 m_target;
    /// <summary>
    /// One curve is picked at random per bolt; it maps progress to the fraction of the way from
    /// origin to target. It must hold at least one curve, because indexing an empty array throws.
    /// </summary>
    [SerializeField]
    private AnimationCurve[] m_forceCurves;
    /// <summary>
    /// The picked curve's value, times the origin-to-target distance, becomes the anim node's local
    /// x.
    /// </summary>
    [SerializeField]
    private AnimationCurve[] m_trajectoryCurves;
    /// <summary>
    /// Optional; when it is empty, the scale stays at one.
    /// </summary>
    [SerializeField]
    private AnimationCurve[] m_scaleCurves;
    private AnimationCurve m_currentTrajectoryCurve;
    private AnimationCurve m_currentForceCurve;
    private AnimationCurve m_currentScaleCurve;
    private float m_time;
    private float m_timeCounter;
    private float m_distance;
    /// <summary>
    /// Lifetime of the first charge-up system; it delays the flight and extends the core lifetime.
    /// </summary>
    private float m_chargeUpTime;
    public ParticleSystemHelper[] m_particlesChargeUp;
    public ParticleSystemHelper[] m_particlesCore;
    public ParticleSystemHelper[] m_particlesTrail;
    public ParticleSystemHelper[] m_particlesHit;
    [SerializeField]
    private SetFXProperty[] m_fxPropertySetters;
    [SerializeField]
    private Transform m_animNode;
    [SerializeField]
    private Renderer m_spriteRenderer;
    [SerializeField]
    private string m_spawnAudioEvent;
    [SerializeField]
    private string m_landAudioEvent;
    /// <summary>
    /// Seconds after landing before the bolt resets and goes back to the pool, leaving time for the
    /// hit burst.
    /// </summary>
    public float m_returnToPoolDelay = 1.0f;

    private void OnEnable()
    {
        InitialiseParticles();
    }

    public override void TriggerEffect(Vector3 origin, Vector3 target, float time, ColorGroup.ColorSwatch fxColour, int associatedValue)
    {
        InitialiseParticles();
        for (int i = 0; i < m_fxPropertySetters.Length; i++)
        {
            m_fxPropertySetters[i].SetProperties(fxColour, associatedValue);
        }
        // The int overload of Random.Range excludes its upper bound, so any index from 0 to
        // Length-1 can be chosen.
        m_currentForceCurve = m_forceCurves[UnityEngine.Random.Range(0, m_forceCurves.Length)];
        m_currentTrajectoryCurve = m_trajectoryCurves[UnityEngine.Random.Range(0, m_trajectoryCurves.Length)];
        if (m_scaleCurves.Length > 0)
        {
            m_currentScaleCurve = m_scaleCurves[UnityEngine.Random.Range(0, m_scaleCurves.Length)];
        }
        // With no charge-up systems, m_chargeUpTime keeps whatever value it last had.
        if (m_particlesChargeUp.Length > 0)
        {
            m_chargeUpTime = m_particlesChargeUp[0].GetParticlesLifeTime();
        }
        m_origin = origin;
        m_target = target;
        m_time = time;
        // Stops any earlier flight still running on a reused object before it is repositioned.
        StopAllCoroutines();
        m_animNode.position = m_origin;
        // Scales the trajectory offsets; for example, origin (0,0,0) and target (3,4,0) give 5, so
        // a trajectory value of 0.2 moves local x by 1.
        m_distance = Vector3.Distance(m_origin, m_target);
        WingroveRoot.Instance.PostEvent(m_spawnAudioEvent);
        StartCoroutine(Effect());
    }

    private IEnumerator Effect()
    {
        if (m_particlesChargeUp != null)
        {
            for (int i = 0; i < m_particlesChargeUp.Length; i++)
            {
                m_particlesChargeUp[i].EmitParticlesBurst();
            }
            for (int i = 0; i < m_particlesCore.Length; i++)
            {
                // The core lasts for the charge-up plus the flight; for example, time 0.5 and
                // charge-up 0.3 give 0.8 s.
                m_particlesCore[i].SetParticlesLifeTime(m_time + m_chargeUpTime);
                m_particlesCore[i].EmitParticlesBurst();
            }
            yield return new WaitForSeconds(m_chargeUpTime);
        }
        else
        {
            for (int i = 0; i < m_particlesCore.Length; i++)
            {
                m_particlesCore[i].SetParticlesLifeTime(m_time);
                m_particlesCore[i].EmitParticlesBurst();
            }
        }
        for (int i = 0; i < m_particlesTrail.Length; i++)
        {
            m_particlesTrail[i].StartParticleEmission();
        }
        m_timeCounter = 0.0f;
        transform.LookAt(m_target, Vector3.forward);
        if (m_spriteRenderer != null)
        {
            m_spriteRenderer.enabled = true;
            // The sprite's rotation is reset after the LookAt above, so it is not turned with the
            // bolt.
            m_spriteRenderer.transform.rotation = Quaternion.identity;
        }
        while (m_timeCounter < m_time)
        {
            // The 0.001 offset keeps the first sample just past zero; for example, a counter of
            // 0.25 with a time of 0.5 gives 0.501.
            float progress = (m_timeCounter / m_time) + 0.001f;
            Vector3 pos = Vector3.Lerp(m_origin, m_target, m_currentForceCurve.Evaluate(progress));
            m_animNode.position = pos;
            // The lerped position is set first, then local x is overwritten by the trajectory
            // offset while local y and z are kept.
            m_animNode.localPosition = new Vector3(m_currentTrajectoryCurve.Evaluate(progress) * m_distance, m_animNode.localPosition.y, m_animNode.localPosition.z);
            if (m_currentScaleCurve != null)
            {
                float scale = m_currentScaleCurve.Evaluate(progress);
                m_animNode.localScale = new Vector3(scale, scale, scale);
            }
            // With a time of zero the loop never runs, so the bolt lands at once and no division
            // by zero happens.
            m_timeCounter += Time.deltaTime;
            yield return null;
        }
        for (int i = 0; i < m_particlesTrail.Length; i++)
        {
            m_particlesTrail[i].StopParticleEmission();
        }
        if (m_spriteRenderer != null)
        {
            m_spriteRenderer.enabled = false;
        }
        for (int i = 0; i < m_particlesHit.Length; i++)
        {
            // Resets the hit particles' rotation so the burst is not tilted by the LookAt.
            m_particlesHit[i].transform.localRotation = Quaternion.identity;
            m_particlesHit[i].EmitParticlesBurst();
        }
        WingroveRoot.Instance.PostEvent(m_landAudioEvent);
        yield return new WaitForSeconds(m_returnToPoolDelay);
        InitialiseParticles();
        Singleton<PoolManager>.Instance.ReturnToPool(gameObject);
        yield return null;
    }

    /// <summary>
    /// Resets all four particle groups and clears the scale state back to unit scale.
    /// </summary>
    private void InitialiseParticles()
    {
        for (int i = 0; i < m_particlesChargeUp.Length; i++)
        {
            m_particlesChargeUp[i].Initialise();
        }
        for (int i = 0; i < m_particlesCore.Length; i++)
        {
            m_particlesCore[i].Initialise();
        }
        for (int i = 0; i < m_particlesTrail.Length; i++)
        {
            m_particlesTrail[i].Initialise();
        }
        for (int i = 0; i < m_particlesHit.Length; i++)
        {
            m_particlesHit[i].Initialise();
        }
        m_currentScaleCurve = null;
        m_animNode.localScale = Vector3.one;
    }
}
