/*
 * Scales each content item of a tk2d scrollable area by its distance from this object's position
 * along the scroll axis. Items at that position get m_bigScale, and items one bounds length or
 * more away get m_littleScale, with linear scaling between. Refresh collects the items and reads
 * the bounds from the layout controller. Until it is called, Update scales nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZalviZo
{
	[RequireComponent(typeof(tk2dUIScrollableArea))]
	public class ScrollViewScaler : MonoBehaviour
	{
		private List<Transform> m_objects = new List<Transform>();
		[SerializeField] private LayoutController m_layoutController;
		[SerializeField] private float m_bigScale = 1.0f;
		[SerializeField] private float m_littleScale = 1.0f;

		private Vector2 m_bounds;
		private Transform m_transform;
		private tk2dUIScrollableArea m_scrollView;

		public void Refresh()
		{
			m_objects.Clear();

			foreach(Transform trans in m_scrollView.contentContainer.GetComponent<Transform>())
			{
				m_objects.Add(trans);
			}
            
            // Bounds are read only here, so call Refresh again after the layout or its contents
            // change.
            m_bounds = m_layoutController.GetBounds();
		}

		private void Awake()
		{
			m_transform = GetComponent<Transform>();
			m_scrollView = GetComponent<tk2dUIScrollableArea>();
		}

		private void Update()
		{
			float compareAxis = m_scrollView.scrollAxes == tk2dUIScrollableArea.Axes.XAxis ? m_transform.position.x : m_transform.position.y;
			float boundsAxis = m_scrollView.scrollAxes == tk2dUIScrollableArea.Axes.XAxis ? m_bounds.x : m_bounds.y;

			foreach(Transform t in m_objects)
			{	
				float myAxis = m_scrollView.scrollAxes == tk2dUIScrollableArea.Axes.XAxis ? t.position.x : t.position.y;
				// The distance is normalised by the bounds and inverted, so 1 is centred and 0 is
				// far. With bounds 4, an item 1 unit off gives 0.75, and with scales 0.8 and 1.2
				// that yields 0.8 + 0.75 * 0.4 = 1.1.
				float distance = 1.0f - Mathf.Clamp01(Mathf.Abs(compareAxis - myAxis) / (boundsAxis));
				float scaleFactor = m_littleScale + distance * (m_bigScale - (m_littleScale));
				t.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);		
			}
		}
	}
}
