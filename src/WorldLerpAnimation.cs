/*
 * Moves this object toward a world-space target by easing its local position with a curve over
 * m_duration seconds. The target is converted into the parent's space every frame, so it stays
 * correct while the parent moves. With remainActive, Update keeps tracking the target after the
 * ease ends until StopRemaingActive is called. Requires a parent transform.
 */
using UnityEngine;

public class WorldLerpAnimation : MonoBehaviour {
	
	[SerializeField] private AnimationCurve m_motionCurve;
	[SerializeField] private bool m_firstIsInstant;
	
	[SerializeField] private float m_duration = 1.0f;
	private float m_t;
	
	private Vector3 m_localPosition;
	private Vector3 m_targetPosition;
	
	private bool m_active;
	private bool m_doneFirst;
	private bool m_remainActive;
	
	public void KickOffTo (Vector3 pos, bool remainActive) {
	
		if(m_firstIsInstant && !m_doneFirst) {
			
			Vector3 localPos = transform.parent.worldToLocalMatrix.MultiplyPoint(pos);
			
			transform.localPosition = localPos;
			// Update holds the object here while it remains active.
			m_localPosition = localPos;
			m_targetPosition = pos;
			m_doneFirst = true;
			m_remainActive = remainActive;
			return;
		}
	
		m_localPosition = transform.localPosition;
		m_targetPosition = pos;
		
		m_t = 0.0f;
		m_active = true;
		m_remainActive = remainActive;
		
	}
	
	private Vector3 OverLerp (Vector3 a, Vector3 b, float t) {
	
		return a * (1.0f - t) + b * t;
	
	}
	
	public void StopRemaingActive () {
		
		m_remainActive = false;
		
	}
	
	private void Update () {
	
		if(m_active || m_remainActive) {
		
			// Once m_t is clamped at 1, remaining active holds the object at the curve's end value
			// toward the target.
			m_t += Time.deltaTime / m_duration;
			
			if(m_t >= 1.0f) {
				m_t = 1.0f;
				m_active = false;
			}
			
			Vector3 localPos = transform.parent.worldToLocalMatrix.MultiplyPoint(m_targetPosition);
			
			transform.localPosition = OverLerp(m_localPosition, localPos, m_motionCurve.Evaluate(m_t));	
		
		}
	
	}
	
}
