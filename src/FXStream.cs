/*
 * Keeps the stream particles emitting from TriggerEffect until StopEffect is called, then stops
 * emission, waits a delay and returns itself to the pool. Only the colour and value given to
 * TriggerEffect are used, and they go to the property setters; origin, target and time are
 * ignored. DoBoltTowards spawns a bolt prefab through EffectHelper, flying from this object's
 * transform to a target over the configured bolt time.
 */
using ZalviZo;
using System.Collections;
using UnityEngine;
using WingroveAudio;


public class FXStream : FXTrigger
{
    [SerializeField]
    private ParticleSystemHelper[] m_particlesStream;
    /// <summary>
    /// Set true by Effect and read by it each frame; only StopEffect sets it false.
    /// </summary>
    private bool m_streaming;
    [SerializeField]
    private SetFXProperty[] m_fxPropertySetters;
    [SerializeField]
    private GameObject m_boltFXPrefab;
    [SerializeField]
    private float m_boltTime;
    [SerializeField]
    private string m_darkenAudioTrigger;
    [SerializeField]
    private string m_boltAudioTrigger;
    [SerializeField]
    private float m_returnToPoolDelay = 1.0f;

    private void OnEnable()
    {
        InitialiseParticles();
    }

    public override void TriggerEffect(Vector3 origin, Vector3 target, float time, ColorGroup.ColorSwatch fxColour, int associatedValue)
    {
        InitialiseParticles();
        WingroveRoot.Instance.PostEvent(m_darkenAudioTrigger);
        for (int i = 0; i < m_fxPropertySetters.Length; i++)
        {
            m_fxPropertySetters[i].SetProperties(fxColour, associatedValue);
        }
        // Restarting sets the flag back to true, so a stream that was winding down keeps going.
        StopAllCoroutines();
        StartCoroutine(Effect());
    }

    private IEnumerator Effect()
    {
        m_streaming = true;
        for (int i = 0; i < m_particlesStream.Length; i++)
        {
            m_particlesStream[i].StartParticleEmission();
        }
        // Waits one frame at a time with no timeout, so emission lasts until StopEffect is called.
        while (m_streaming)
        {
            yield return null;
        }
        for (int i = 0; i < m_particlesStream.Length; i++)
        {
            m_particlesStream[i].StopParticleEmission();
        }
        yield return new WaitForSeconds(m_returnToPoolDelay);
        InitialiseParticles();
        Singleton<PoolManager>.Instance.ReturnToPool(gameObject);
        yield return null;
    }

    /// <summary>
    /// Calling this before TriggerEffect has no effect, because Effect sets the flag to true when
    /// it starts.
    /// </summary>
    public void StopEffect()
    {
        m_streaming = false;
    }

    public void DoBoltTowards(Transform target, ColorGroup.ColorSwatch color)
    {
        WingroveRoot.Instance.PostEvent(m_boltAudioTrigger);
        // The bolt gets an associated value of 0 and starts from this object's position.
        Singleton<EffectHelper>.Instance.SpawnFX(m_boltFXPrefab, transform, target, color, m_boltTime, 0);
    }

    public float GetBoltTime()
    {
        return m_boltTime;
    }

    private void InitialiseParticles()
    {
        for (int i = 0; i < m_particlesStream.Length; i++)
        {
            m_particlesStream[i].Initialise();
        }
    }
}
