/*
 * Component holding one serialized reference to a source GameObject, with no behaviour.
 */
using UnityEngine;

public class MeshClone : MonoBehaviour 
{
	[SerializeField]
	public GameObject m_meshSource;

	public MeshClone()
	{
	}
}
