using UnityEngine;
using System.Collections.Generic;
using ZalviZo;

// Reuses instances per prefab. A returned object is deactivated and kept under the pool, so it
// leaves its old parent and is not destroyed with it.
public class PoolManager : Singleton<PoolManager>
{
	private Dictionary<GameObject, List<GameObject>> m_freeByPrefab = new Dictionary<GameObject, List<GameObject>>();
	private Dictionary<GameObject, GameObject> m_prefabByInstance = new Dictionary<GameObject, GameObject>();

	// Active on return; callers parent it and reset its scale.
	public GameObject GetFromPool(GameObject prefab)
	{
		List<GameObject> free;
		if (m_freeByPrefab.TryGetValue(prefab, out free))
		{
			while (free.Count > 0)
			{
				GameObject pooled = free[free.Count - 1];
				free.RemoveAt(free.Count - 1);
				// Skips any object destroyed while it waited in the pool.
				if (pooled != null)
				{
					pooled.SetActive(true);
					return pooled;
				}
			}
		}

		GameObject instance = Instantiate(prefab) as GameObject;
		m_prefabByInstance[instance] = prefab;
		return instance;
	}

	// An object the pool did not make cannot be handed out again, so it is destroyed.
	public void ReturnToPool(GameObject instance)
	{
		GameObject prefab;
		if (!m_prefabByInstance.TryGetValue(instance, out prefab))
		{
			Destroy(instance);
			return;
		}

		List<GameObject> free;
		if (!m_freeByPrefab.TryGetValue(prefab, out free))
		{
			free = new List<GameObject>();
			m_freeByPrefab[prefab] = free;
		}
		// Returning twice must not hand the same object out twice.
		if (!free.Contains(instance))
		{
			instance.SetActive(false);
			instance.transform.parent = transform;
			free.Add(instance);
		}
	}
}
