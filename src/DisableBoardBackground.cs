/*
 * Plays the fade-in or fade-out clip only when the requested state differs from the stored one, so
 * repeated calls with the same state do nothing. The state starts as inactive, so a first
 * Set(false) plays nothing.
 */
using UnityEngine;

public class DisableBoardBackground : MonoBehaviour
{
    [SerializeField] private AnimateDetailAlpha m_boardBackground;

    [SerializeField] private AnimateDetailAlpha m_circleTransitionForeground;

    [SerializeField] private Animation m_animation;
    [SerializeField] private AnimationClip m_fadeInClip;
    [SerializeField] private AnimationClip m_fadeOutClip;

    private bool m_active;
    
    private void Start()
    {
        m_active = false;
    }
    
    public void Set(bool active)
    {
        if (m_active != active)
        {
            if (active)
            {
                m_animation.Play(m_fadeInClip.name);
            }
            else
            {
                m_animation.Play(m_fadeOutClip.name);
            }
            m_active = active;
        }
    }
}
