/*
 * Serializable holder of one Unity asset of type T, returned unchanged by GetAsset.
 */
using UnityEngine;
using System;

[Serializable]
public class AssetReferenceGeneric<T> where T : UnityEngine.Object
{
	[SerializeField] T m_asset;

	public AssetReferenceGeneric(T asset)
	{
		m_asset = asset;
	}

	public T GetAsset()
	{
		return m_asset;
	}
}
