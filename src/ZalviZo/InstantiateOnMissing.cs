/*
 * On Awake, spawns the prefab unless an object with its name already exists, and gives the copy
 * that same name so later checks find it.
 */
using UnityEngine;

namespace ZalviZo{
	public class InstantiateOnMissing : MonoBehaviour {

		[SerializeField] private GameObject m_prefabToInstantiate;
		
		void Awake()
		{
			if(GameObject.Find(m_prefabToInstantiate.name) == null)
			{
				GameObject gameManagerInstance = SpawningHelpers.InstantiateUnderWithPrefabTransforms(m_prefabToInstantiate, null);
				gameManagerInstance.name = m_prefabToInstantiate.name;
			}
		}
	}
}
