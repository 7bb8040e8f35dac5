/*
 * Emits m_burstAmount particles at once from the assigned system whenever Trigger is called.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleSystemBurst : MonoBehaviour {
    public ParticleSystem m_particleSystem;
    public int m_burstAmount = 12;

    public void Trigger()
    {
        m_particleSystem.Emit(m_burstAmount);
    }
}
