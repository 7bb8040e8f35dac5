/*
 * Each time the object is enabled, it waits m_delay seconds and then deactivates itself with
 * CustomActivate(false).
 */
using System.Collections;
using ZalviZo;
using UnityEngine;

public class DeactivateAfterDelay : MonoBehaviour
{
    [SerializeField] float m_delay;

    private void OnEnable()
    {
        StartCoroutine(Deactivate());
    }

    private IEnumerator Deactivate()
    {
        yield return new WaitForSeconds(m_delay);
        gameObject.CustomActivate(false);
        yield return null;
    }
}
