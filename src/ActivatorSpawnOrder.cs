/*
 * Turns a normalized value t into a show or hide delay for one CustomActivator. Each call cancels
 * any pending hide first, so only the most recent request takes effect.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;

public class ActivatorSpawnOrder : MonoBehaviour 
{
	[SerializeField]
	float m_minDelay;

	[SerializeField]
	float m_maxDelay;

	[SerializeField]
	float m_minDelayHide;
	
	[SerializeField]
	float m_maxDelayHide;

	[SerializeField]
	CustomActivator m_activator;

	public void ShowWithT(float t)
	{
		StopAllCoroutines();
		// t is clamped to 0..1 before lerping; e.g. min 0, max 2, t 0.5 gives 1.
		m_activator.Show(Mathf.Lerp(m_minDelay, m_maxDelay, Mathf.Clamp01(t)));
	}
	public void HideWithT(float t)
	{
		StopAllCoroutines();
		StartCoroutine(DelayThenHide(t));
	}

	IEnumerator DelayThenHide(float t)
	{
		// Hide waits its own lerped time; t 1.5 clamps to 1 and uses the max hide delay.
		yield return new WaitForSeconds(Mathf.Lerp(m_minDelayHide, m_maxDelayHide, Mathf.Clamp01(t)));
		m_activator.Hide();
	}
}
