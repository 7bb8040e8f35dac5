/*
 * Fills in a missing camera on the sibling tk2dCameraAnchor when the object wakes, in the editor
 * too: first the tk2dCamera that renders the object's layer, else Camera.main, else it only logs
 * warnings.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dCameraAnchor))]
[ExecuteInEditMode]
public class FindCameraForAnchorWhenInstantiatedFromPrefab : MonoBehaviour
{
	void Awake()
	{
		tk2dCameraAnchor anchor = GetComponent<tk2dCameraAnchor>();
		// An anchor that already has a camera, such as one set in the prefab, is left untouched.
		if (anchor.AnchorCamera == null)
		{
			if (tk2dCamera.CameraForLayer(gameObject.layer) != null)
			{
				anchor.AnchorCamera = tk2dCamera.CameraForLayer(gameObject.layer).GetComponent<Camera>();
			}
			else
			{
				DebugLog.LogWarning("FindCameraForAnchorWhenInstantiatedFromPrefab :: GameObject " + gameObject.name + " is on layer " + gameObject.layer + ", which has no camera currently viewing it. Attempting to use Camera.main instead.");
				if (Camera.main != null)
				{
					anchor.AnchorCamera = Camera.main;
				}
				else
				{
					DebugLog.LogWarning("FindCameraForAnchorWhenInstantiatedFromPrefab :: Camera.main is null - GameObject " + gameObject.name + " has a camera anchor with no associated camera.");
				}
			}
		}
	}
}
