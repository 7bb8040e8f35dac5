/*
 * Sets a root transform's x and y scale from the screen aspect ratio whenever this component is
 * enabled.
 */
using UnityEngine;
using ZalviZo;

public class AspectScaler : MonoBehaviour
{
    [SerializeField] private Transform m_rootScaleNode;
    [SerializeField] private float m_maxSize = 750.0f;
    [SerializeField] private float m_maxSizeShortDevice = 580.0f;

    public float GetMaxSize()
    {

        float aspect = (float)Screen.width / (float)Screen.height;

        // Wider screens get the short-device size: 1536x2048 is 0.75, giving 580, while 1080x1920
        // is 0.5625, giving 750.
        if (aspect >= (0.72f))
        {
            return m_maxSizeShortDevice;
        }

        return m_maxSize;
    }

    public void SetScaleBasedOnAspect()
    {
        m_rootScaleNode.localScale = new Vector3(GetMaxSize(), GetMaxSize(), 1.0f);
    }

    void OnEnable()
    {
        SetScaleBasedOnAspect();
    }
}
