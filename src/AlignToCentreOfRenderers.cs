/*
 * Shifts every child renderer sideways, in edit mode as well as play mode, so that the combined
 * bounds of all of them move towards x = 0.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AlignToCentreOfRenderers : MonoBehaviour 
{
	public enum Side
	{
		Left,
		Centre,
		Right,
	}

	[HideInInspector]
	[SerializeField]
	Side m_align = Side.Centre;

	void OnEnable()
	{
		Align();
	}

	public void Align()
	{
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		
		if(renderers.Length >= 1)
		{
			// The first renderer's bounds seed the union, so an empty child list is skipped
			// entirely.
			Bounds b = renderers[0].bounds;
			
			for(int n = 1; n < renderers.Length; n ++)
			{
				b.Encapsulate(renderers[n].bounds);
			}

			foreach(Renderer r in renderers)
			{
				// Only x changes; y and z are copied back unchanged.
				r.transform.localPosition = new Vector3(r.transform.localPosition.x - b.center.x, r.transform.localPosition.y, r.transform.localPosition.z);
			}
		}
	}
}
