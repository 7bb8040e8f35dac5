using UnityEngine;

/// <summary>
/// Provides a hard limit to a scrollable area's bounds. Intended to be used with tk2dScrollbar in mind.
/// </summary>
public class tk2dScrollAreaLimiter : MonoBehaviour
{
	/// <summary>
	/// The transform to modify on the scrollable area
	/// </summary>
	[SerializeField] private Transform m_contentTransform;
	
	/// <summary>
	/// The axis to apply the bounds to
	/// </summary>
	[SerializeField] private tk2dUIScrollableArea.Axes m_axis;
	
	/// <summary>
	/// The min position for scrolling on the axis
	/// </summary>
	[SerializeField] private float m_scrollMinPosition;
	
	/// <summary>
	/// The max position for scrolling on the axis
	/// </summary>
	[SerializeField] private float m_scrollMaxPosition = 510f;
	
	/// <summary>
	/// LateUpdate runs after this frame's Update scrolling, so the clamp takes effect before
	/// rendering. E.g. with max 510, a y of 530 is reset to 510. The other two coordinates are
	/// kept.
	/// </summary>
	private void LateUpdate ()
	{
		// Every axis value other than XAxis clamps Y.
		if (m_axis == tk2dUIScrollableArea.Axes.XAxis)
		{
			if (m_contentTransform.localPosition.x < m_scrollMinPosition)
			{
				m_contentTransform.localPosition = new Vector3(m_scrollMinPosition, m_contentTransform.localPosition.y, m_contentTransform.localPosition.z);
			}
			else if (m_contentTransform.localPosition.x > m_scrollMaxPosition)
			{
				m_contentTransform.localPosition = new Vector3(m_scrollMaxPosition, m_contentTransform.localPosition.y, m_contentTransform.localPosition.z);
			}
		}
		else
		{
			if (m_contentTransform.localPosition.y < m_scrollMinPosition)
			{
				m_contentTransform.localPosition = new Vector3(m_contentTransform.localPosition.x, m_scrollMinPosition, m_contentTransform.localPosition.z);
			}
			else if (m_contentTransform.localPosition.y > m_scrollMaxPosition)
			{
				m_contentTransform.localPosition = new Vector3(m_contentTransform.localPosition.x, m_scrollMaxPosition, m_contentTransform.localPosition.z);
			}
		}
	}
}
