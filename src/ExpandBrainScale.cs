/*
 * Scales a brain transform up each time the first smart counter from the fetch source changes
 * value, following an animation curve over m_duration seconds. OnEnable waits until the source is
 * ready before subscribing. OnDisable unsubscribes and resets the scale to one.
 */
using System.Collections;
using ZalviZo;
using UnityEngine;

public class ExpandBrainScale : MonoBehaviour
{
    [SerializeField] private SmartCounterFetch m_smartCounterFetch;
    [SerializeField] private Transform m_brainTransform;
    [SerializeField] private float m_brainIncreaseAmount;
    [SerializeField] private float m_duration;
    [SerializeField] private AnimationCurve m_brainIncreaseCurve;
    private Vector3 m_initialScale;
    private bool m_running;
    private SmartCounter m_smartCounter;

    private void OnEnable()
    {
        StartCoroutine(DoFetch());
    }

    private void OnDisable()
    {
        if (m_smartCounter != null)
        {
            m_smartCounter.OnValueChange -= ExpandCircle;
            m_smartCounter = null;
        }
        m_brainTransform.localScale = Vector3.one;
        // A running expansion stops with the object, so it must not block the next one.
        m_running = false;
    }

    private IEnumerator DoFetch()
    {
        while (!m_smartCounterFetch.ReadyToFetch())
        {
            yield return null;
        }
        // Only the first counter returned is watched.
        m_smartCounter = m_smartCounterFetch.GetSmartCounters()[0];
        m_smartCounter.OnValueChange += ExpandCircle;
    }

    void ExpandCircle(int newValue, int change, bool reset, Transform origin)
    {
        StartCoroutine(DoExpand());
    }

    IEnumerator DoExpand()
    {
        // A change that arrives during an expansion is dropped, not queued. Each expansion starts
        // from the current scale, so successive changes keep growing the brain until the next
        // disable.
        if (!m_running)
        {
            m_running = true;
            
            Vector3 initialScale = m_brainTransform.localScale;
            Vector3 targetScale = initialScale + new Vector3(m_brainIncreaseAmount, m_brainIncreaseAmount, m_brainIncreaseAmount);
            float time = 0.0f;
            while (time < m_duration)
            {
                // The curve is sampled at progress from 0 to 1. The assignment after the loop
                // lands exactly on the target even if the last frame overshoots.
                float i = m_brainIncreaseCurve.Evaluate(time/m_duration);
                m_brainTransform.localScale = VectorHelper.GetPointOnLine(initialScale, targetScale, i);
                time += Time.deltaTime;
                yield return null;
            }
            m_brainTransform.localScale = targetScale;

            m_running = false;
        }
    }
}
