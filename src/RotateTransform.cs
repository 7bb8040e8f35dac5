using UnityEngine;

public class RotateTransform : MonoBehaviour 
{
	[SerializeField]
	private Vector3 m_speed;

	public RotateTransform()
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Speed is in degrees per second on each axis, scaled by the frame time.
		transform.localEulerAngles += m_speed * Time.deltaTime;
	}
}
