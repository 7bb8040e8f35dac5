/*
 * Snaps a tk2d scrollable area so that the content item nearest this object's position along the
 * scroll axis is lined up. Pressing the background stops any snap in progress. Releasing it starts
 * a snap that waits for swipe momentum to end, then eases Value to the target over m_lerpTime.
 * Refresh rebuilds the item list and snaps at once. Handlers added in Awake are removed in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace ZalviZo
{
	[RequireComponent(typeof(tk2dUIScrollableArea))]
	public class ScrollViewSnapper : MonoBehaviour
	{
		[SerializeField] private float m_lerpTime;

		private List<GameObject> m_scrollViewObjects;
		private tk2dUIScrollableArea m_scrollView;

		public void Refresh()
		{
			// The item list is built only here, so Refresh must run before release events can
			// snap.
			m_scrollViewObjects = new List<GameObject>();

			foreach(Transform trans in m_scrollView.contentContainer.GetComponent<Transform>())
			{
				m_scrollViewObjects.Add(trans.gameObject);
			}

			StartCoroutine(ScrollToNearestItem(true));
		}

		private void Awake()
		{
			m_scrollView = GetComponent<tk2dUIScrollableArea>();
			m_scrollView.backgroundUIItem.OnUp += OnUp;
			m_scrollView.backgroundUIItem.OnDown += OnDown;
		}

		private void OnDestroy()
		{
			m_scrollView.backgroundUIItem.OnUp -= OnUp;
			m_scrollView.backgroundUIItem.OnDown -= OnDown;
		}
		
		private void OnUp()
		{
			// Unity cannot start a coroutine on an inactive object, hence the check.
			if(gameObject.activeInHierarchy)
			{
				StartCoroutine(ScrollToNearestItem(false));
			}
		}

		private void OnDown()
		{
			// Stopping coroutines cancels both the wait for momentum and any easing, so a new drag
			// is not fought by a running snap.
			StopAllCoroutines();
		}

		private IEnumerator ScrollToNearestItem(bool instant)
		{
			if(!instant)
			{
				while(m_scrollView.VelocitySwipeActive)
				{
					yield return null;
				}
			}

			float comparePos = m_scrollView.scrollAxes == tk2dUIScrollableArea.Axes.XAxis ? GetComponent<Transform>().position.x : GetComponent<Transform>().position.y;
		
			GameObject closestGo = null;
			// Starting from float.MaxValue means the first item always becomes the initial pick,
			// and later items replace it only when strictly closer.
			float closestPos = float.MaxValue;

			foreach(GameObject go in m_scrollViewObjects)
			{
				float goPos = m_scrollView.scrollAxes == tk2dUIScrollableArea.Axes.XAxis ? go.GetComponent<Transform>().position.x : go.GetComponent<Transform>().position.y;

				if(Mathf.Abs(goPos - comparePos) < Mathf.Abs(closestPos - comparePos))
				{
					closestGo = go;
					closestPos = goPos;
				}
			}

			// Without content there is nothing to snap to.
			if(closestGo == null)
			{
				yield break;
			}

			float target = m_scrollView.scrollAxes == tk2dUIScrollableArea.Axes.XAxis ? closestGo.GetComponent<Transform>().localPosition.x : closestGo.GetComponent<Transform>().localPosition.y;
			float originalValue = m_scrollView.Value;
			// Dividing the item's local position by the scrollable range (content minus visible
			// length) maps it onto Value's scale. For example, an item at 300 with content 1000
			// and visible 400 gives 0.5.
			float targetValue = target / (m_scrollView.ContentLength - m_scrollView.VisibleAreaLength);

			if(!instant)
			{
				float lerpTime = 0.0f;
				
				// Easing starts from the Value at the time of release. A zero or negative
				// m_lerpTime skips it, and the final assignment below snaps exactly, since the
				// last eased step stops short of the target.
				while(lerpTime < m_lerpTime)
				{	
					m_scrollView.Value = Mathf.Lerp(originalValue, targetValue, lerpTime / m_lerpTime);
					lerpTime += Time.deltaTime;
					yield return null;
				}
			}

			m_scrollView.Value = targetValue;
		}
	}
}
