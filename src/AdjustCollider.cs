/*
 * Fits a box collider to a region given in viewport units of the tk2d camera's screen camera, at
 * this object's depth, once in Start and again whenever Adjust is called.
 */
using UnityEngine;

public class AdjustCollider : MonoBehaviour {
	
	[SerializeField] private tk2dCamera m_camera;
	[SerializeField] private BoxCollider m_collider;
	[SerializeField] private Vector3 m_viewportSize;
	[SerializeField] private Vector3 m_viewportOffset;
	[SerializeField] private float m_depth;
	
	private void Start () {
	
		Adjust();
	
	}
	
	public void Adjust () {
	
		if(m_camera != null && m_collider != null) {
			
			Transform myTransform = GetComponent<Transform>();
			
			Vector3 zeroPoint = m_camera.ScreenCamera.ViewportToWorldPoint(new Vector3(0, 0, myTransform.position.z));
			
			Vector3 size = m_camera.ScreenCamera.ViewportToWorldPoint(m_viewportSize) - zeroPoint;
			// The collider's z thickness is set directly from m_depth rather than from the
			// converted vector.
			size.z = m_depth;
			
			m_collider.size = size;
			
			Vector3 localOffset = m_camera.ScreenCamera.ViewportToWorldPoint(m_viewportOffset) - zeroPoint;
			
			Vector3 center = Vector3.zero;
			
			center.x += localOffset.x;
			center.y += localOffset.y;
			
			m_collider.center = center;
			
		}
	
	}
}
