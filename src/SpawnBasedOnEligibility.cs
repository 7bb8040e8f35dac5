/*
 * Spawns, under a locator transform, the prefab chosen by an eligibility conclusion. Each enable
 * destroys the previous instance and spawns again. When m_refreshOnNewData is set, the component
 * also subscribes to the asset catalogue's new-data event and respawns only if the chosen prefab
 * has changed.
 */
using UnityEngine;

public class SpawnBasedOnEligibility : MonoBehaviour 
{
	[SerializeField]
	private EligibilityConclusionPrefabReference m_prefabToSpawn;

	[SerializeField]
	private Transform m_locatorNode;

	[SerializeField]
	private bool m_refreshOnNewData;

	[SerializeField]
	private bool m_resetLayer;

	private GameObject m_spawnedObject;
	/// <summary>
	/// Remembers the prefab asset so that RefreshIfDifferent can skip respawning when the choice is
	/// unchanged.
	/// </summary>
	private GameObject m_prefabSpawnedFrom;

	public SpawnBasedOnEligibility()
	{
	}

	private void Awake()
	{
		if ( m_refreshOnNewData )
		{
			AssetVersionCatalogue.Instance.OnAnyNewData += RefreshIfDifferent;
		}

		if ( m_locatorNode == null )
		{
			// Without a locator, spawned objects are parented to this object.
			m_locatorNode = transform;
		}
	}

	private void OnDestroy()
	{
		if ( m_refreshOnNewData && AssetVersionCatalogue.Instance != null )
		{
			AssetVersionCatalogue.Instance.OnAnyNewData -= RefreshIfDifferent;
		}
	}

	private void OnEnable()
	{
		Refresh();
	}

	private void Spawn()
	{
		GameObject prefab = m_prefabToSpawn.GetValue().GetAsset();
		if ( prefab != null )
		{
			m_prefabSpawnedFrom = prefab;
			m_spawnedObject = Instantiate( prefab );
			m_spawnedObject.transform.parent = m_locatorNode;
			m_spawnedObject.transform.localPosition = Vector3.zero;
			// Scale is copied from the prefab while position and rotation reset, so the instance
			// sits at the locator's origin.
			m_spawnedObject.transform.localScale = prefab.transform.localScale;
			m_spawnedObject.transform.localRotation = Quaternion.identity;

			if ( m_resetLayer )
			{
				LayerHelpers.SetLayerInChildren( gameObject.layer, m_spawnedObject.transform );
			}
		}
	}

	private void RefreshIfDifferent()
	{
		if ( m_prefabSpawnedFrom != m_prefabToSpawn.GetValue().GetAsset() )
		{
			Refresh();
		}
	}

	private void Refresh()
	{
		if ( m_spawnedObject != null )
		{
			Destroy( m_spawnedObject );
		}

		Spawn();
	}
}
