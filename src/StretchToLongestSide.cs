/*
 * Every frame, also in the editor, scales this transform uniformly to the camera's longer screen
 * extent, clamped to 20–4000.
 */
using UnityEngine;


[ExecuteInEditMode]
public class StretchToLongestSide : MonoBehaviour 
{
	[SerializeField]
	private tk2dCamera m_camera;

	public StretchToLongestSide()
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		float scale = Mathf.Clamp( Mathf.Max( m_camera.ScreenExtents.width, m_camera.ScreenExtents.height ), 20, 4000 );
		transform.localScale = Vector3.one * scale;
	}
}
