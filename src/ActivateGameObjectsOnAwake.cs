/*
 * Switches on every object in the serialized array when this component wakes.
 */
using UnityEngine;

public class ActivateGameObjectsOnAwake : MonoBehaviour 
{
	[SerializeField]
	private GameObject[] m_gameObjectsToActivate;

	void Awake()
	{
		foreach( GameObject g in m_gameObjectsToActivate )
		{
			g.SetActive( true );
		}
	}
	
}
