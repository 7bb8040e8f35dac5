/*
 * A serializable reference to a GameObject asset, with implicit conversions in both directions so
 * a prefab and a reference can be used in place of each other.
 */
using UnityEngine;
using System;

[Serializable]
public class PrefabReference : AssetReferenceGeneric<GameObject> {

	[SerializeField] bool m_allowNullReferenceInitial = false;

	public PrefabReference(GameObject asset) : base(asset) {
	}

	public static implicit operator PrefabReference(GameObject asset) {
		return new PrefabReference(asset);
	}

	public static implicit operator GameObject(PrefabReference reference) {
		return reference.GetAsset();
	}
}
