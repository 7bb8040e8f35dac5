/*
 * Lets the player tap a picture to animate it between its portrait placement and a rotated,
 * stretched landscape view. A tap flips m_state; each Update moves m_progress toward 1 for
 * landscape or 0 for portrait over m_animateTime seconds, then interpolates position, rotation and
 * scale and fades the background sprite by that progress. The sorting order switches at once with
 * the state, not gradually with progress.
 */
using UnityEngine;

public class PictureZoom : MonoBehaviour
{
    private enum ZoomState
    {
        Portrait,
        LandscapeLeft,
    }

    [SerializeField]
    private Transform m_scaleTransform;
    [SerializeField]
    private tk2dUIItem m_uiItem;
    [SerializeField]
    private Renderer m_renderer;
    [SerializeField]
    private int m_portraitDepth = 10;
    [SerializeField]
    private int m_landscapeDepth = 500;

    [SerializeField]
    private float m_animateTime;
    [SerializeField]
    private tk2dBaseSprite m_landscapeBackgroundSprite;

    /// <summary>
    /// Starts as Portrait, the enum's first value.
    /// </summary>
    private ZoomState m_state;

    private Vector3 m_originalPosition;
    private Vector3 m_portraitScale;
    private Vector3 m_landscapeScale;
    [SerializeField]
    private Vector3 m_landscapeImagePosition;

    private float m_progress;

    private void Start()
    {
        // The portrait position and scale captured here are the endpoints at progress 0.
        m_originalPosition = m_scaleTransform.position;

        m_portraitScale = m_scaleTransform.localScale;

        m_renderer.sortingOrder = m_portraitDepth;

        // The landscape scale is fixed and does not depend on the captured portrait scale.
        m_landscapeScale = new Vector3(1.77f, 1.0f, 1.0f);

        SetSpriteAlpha(0.0f);

        m_uiItem.OnClick += CycleState;
    }

    private void SetSpriteAlpha(float a)
    {
        if (m_landscapeBackgroundSprite != null)
        {
            Color c = m_landscapeBackgroundSprite.color;
            c.a = a;
            m_landscapeBackgroundSprite.color = c;
        }
    }

    private void Update()
    {
        UpdateProgress();
        AnimatePicture();
    }

    private void CycleState()
    {
        if(m_state == ZoomState.LandscapeLeft)
        {
            m_state = ZoomState.Portrait;
        }
        else
        {
            m_state = ZoomState.LandscapeLeft;
        }
    }

    private void UpdateProgress()
    {
        if (m_state == ZoomState.LandscapeLeft)
        {
            // With m_animateTime 0.5 at 60 frames per second, progress moves about 0.033 per frame
            // and reaches 1 after 30 frames; Clamp01 then holds it there.
            m_progress += Time.deltaTime / m_animateTime;
        }
        else if (m_state == ZoomState.Portrait)
        {
            m_progress -= Time.deltaTime / m_animateTime;
        }

        m_progress = Mathf.Clamp01(m_progress);
    }

    private void AnimatePicture()
    {
        if(m_state == ZoomState.LandscapeLeft)
        {
            m_renderer.sortingOrder = m_landscapeDepth;
        }
        else
        {
            m_renderer.sortingOrder = m_portraitDepth;
        }

        m_scaleTransform.position = Vector3.Lerp(m_originalPosition, m_landscapeImagePosition, m_progress);
        // At progress 1 the picture is rotated 270 degrees about the z axis, blended from no
        // rotation.
        m_scaleTransform.rotation = Quaternion.Lerp(Quaternion.identity, Quaternion.AngleAxis(270.0f, Vector3.forward), m_progress);
        m_scaleTransform.localScale = Vector3.Lerp(m_portraitScale, m_landscapeScale, m_progress);
        // Background alpha equals progress: clear in portrait, opaque in landscape.
        SetSpriteAlpha(m_progress);
    }
}
