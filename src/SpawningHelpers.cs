using UnityEngine;

public static class SpawningHelpers
{
	// Instantiates under parent (null for the scene root) with the prefab's local position,
	// rotation and scale, rather than its world ones.
	public static GameObject InstantiateUnderWithPrefabTransforms(GameObject prefab, Transform parent)
	{
		GameObject instance = Object.Instantiate(prefab) as GameObject;
		Transform t = instance.transform;
		t.parent = parent;
		t.localPosition = prefab.transform.localPosition;
		t.localRotation = prefab.transform.localRotation;
		t.localScale = prefab.transform.localScale;
		return instance;
	}
}
