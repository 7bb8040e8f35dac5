/*
 * Animates the local position and scale of this transform, or an assigned one, toward a target
 * over m_duration seconds. Progress is shaped by a pair of motion and scale curves chosen per
 * call. KickOffTo captures the start values and restarts the timer, and Update advances it until
 * it reaches 1. With m_firstIsInstant, the first KickOffTo jumps straight to the target.
 */
using UnityEngine;

public class LocalLerpAnimation : MonoBehaviour {
	
	[SerializeField] private AnimationCurve[] m_motionCurves;
	[SerializeField] private AnimationCurve[] m_scaleCurves;
	[SerializeField] private bool m_firstIsInstant;
	[SerializeField] private Transform m_transform;
	
	[SerializeField] private float m_duration = 1.0f;
	private float m_t;
	
	private Vector3 m_localPosition;
	private Vector3 m_localScale;
	private Vector3 m_targetPosition;
	private Vector3 m_targetScale;
	
	private bool m_active;
	private bool m_doneFirst;
	
	private AnimationCurve m_motionCurve;
	private AnimationCurve m_scaleCurve;
	
	public void SetWorldPosition (Vector3 pos) {
	
		if(m_transform == null) {
			m_transform = transform;
		}
	
		m_transform.position = pos;
	
	}
	
	public void KickOffTo (Vector3 pos, Vector3 scale, int curveIndex) {
	
		if(m_transform == null) {
			m_transform = transform;
		}
	
		if(m_firstIsInstant && !m_doneFirst) {
			m_transform.localPosition = pos;
			m_transform.localScale = scale;
			m_doneFirst = true;
			return;
		}
	
		m_localPosition = m_transform.localPosition;
		m_localScale = m_transform.localScale;
		m_targetPosition = pos;
		m_targetScale = scale;
		
		// curveIndex must be valid in both arrays, since they are indexed together.
		m_motionCurve = m_motionCurves[curveIndex];
		m_scaleCurve = m_scaleCurves[curveIndex];
		
		m_t = 0.0f;
		m_active = true;
		
	}
	
	public bool IsActive () {
	
		return m_active;
	
	}
	
	private Vector3 OverLerp (Vector3 a, Vector3 b, float t) {
	
		// The result is not clamped, so curve values outside 0..1 overshoot; for example, t = 1.2
		// lands 20% beyond the target.
		return a * (1.0f - t) + b * t;
	
	}
	
	private void Update () {
		
		if(m_transform == null) {
			m_transform = transform;
		}
	
		if(m_t < 1.0f && m_active) {
		
			m_t += Time.deltaTime / m_duration;
			
			if(m_t >= 1.0f) {
				m_t = 1.0f;
				m_active = false;
			}
			
			m_transform.localPosition = OverLerp(m_localPosition, m_targetPosition, m_motionCurve.Evaluate(m_t));
			m_transform.localScale = OverLerp(m_localScale, m_targetScale, m_scaleCurve.Evaluate(m_t));
		
		}
	
	}
	
}
