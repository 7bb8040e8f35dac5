/*
 * Holds renderers assigned in the inspector and runs in edit mode; OnEnable is empty.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dSortingOrder : MonoBehaviour
{
	public Renderer[] m_renderers;

	private void OnEnable()
	{
	}
}
