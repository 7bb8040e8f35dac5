/*
 * Applies a running sorting-order shift to explicitly assigned sprites, sorting-order renderers
 * and text meshes. The total is kept so that Return, which also runs on disable, shifts them all
 * back by its negative.
 */
using UnityEngine;

public class SpriteOrderBumpFixed : MonoBehaviour
{
	[SerializeField] private tk2dBaseSprite[] m_baseSprites;
	[SerializeField] private tk2dSortingOrder[] m_sortingOrder;
	[SerializeField] private tk2dTextMesh[] m_textMesh;
	private int m_currentBump = 0;

	public void Return()
	{
		BumpBy(-m_currentBump);
	}

	private void OnDisable()
	{
		Return();
	}

	public void BumpBy(int amt)
	{
		if (amt == 0)
			return;

		m_currentBump += amt;

		for (int i = 0; i < m_baseSprites.Length; i++)
		{
			m_baseSprites[i].SortingOrder += amt;
		}

		for (int i = 0; i < m_sortingOrder.Length; i++)
		{
			m_sortingOrder[i].GetComponent<Renderer>().sortingOrder += amt;
		}

		for (int i = 0; i < m_textMesh.Length; i++)
		{
			m_textMesh[i].SortingOrder += amt;
		}
	}
}
