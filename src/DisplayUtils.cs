using UnityEngine;

public static class DisplayUtils
{
	// Bounds of the active renderers on t and below, in t's own unscaled space: callers scale the
	// size by t.localScale and take the centre as the offset from t's pivot. Empty without renderers.
	public static Bounds GetRendererBoundsInChildren(Transform t)
	{
		Renderer[] renderers = t.GetComponentsInChildren<Renderer>();
		Bounds local = new Bounds(Vector3.zero, Vector3.zero);
		for (int i = 0; i < renderers.Length; ++i)
		{
			Bounds world = renderers[i].bounds;
			Vector3 min = t.InverseTransformPoint(world.min);
			Vector3 max = t.InverseTransformPoint(world.max);
			if (i == 0)
			{
				local = new Bounds(min, Vector3.zero);
			}
			local.Encapsulate(min);
			local.Encapsulate(max);
		}
		return local;
	}

	// World bounds of the active renderers on the object and below. Empty without renderers.
	public static Bounds GetRendererBoundsOfGameObjectAndAllChildren(GameObject g)
	{
		Renderer[] renderers = g.GetComponentsInChildren<Renderer>();
		Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
		for (int i = 0; i < renderers.Length; ++i)
		{
			if (i == 0)
			{
				bounds = renderers[i].bounds;
			}
			bounds.Encapsulate(renderers[i].bounds);
		}
		return bounds;
	}
}
