// Stands in for 2D Toolkit's tk2dCamera and tk2dCameraAnchor.
using UnityEngine;

// Sits on a GameObject with a Camera; sees the layers of that camera's cullingMask.
public class tk2dCamera : MonoBehaviour
{
	public Camera ScreenCamera => GetComponent<Camera>();

	public Rect ScreenExtents
	{
		get
		{
			float h = 2f * ScreenCamera.orthographicSize, w = h * Screen.width / Screen.height;
			return new Rect(-w / 2f, -h / 2f, w, h);
		}
	}

	public static tk2dCamera CameraForLayer(int layer)
	{
		foreach (tk2dCamera cam in FindObjectsOfType<tk2dCamera>())
		{
			if ((cam.ScreenCamera.cullingMask & (1 << layer)) != 0)
			{
				return cam;
			}
		}
		return null;
	}
}

public class tk2dCameraAnchor : MonoBehaviour
{
	[field: SerializeField] public Camera AnchorCamera { get; set; }

	// Anchors keep the positions they were built with; there is no screen edge to follow.
	public void ForceUpdateTransform() { }
}
