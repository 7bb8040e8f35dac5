/*
 * Shifts the sorting order of every tk2d sprite, sorting-order renderer and text mesh under this
 * object, inactive ones included, by a running total. Return or disabling the object undoes the
 * total; for example, BumpBy(3) then BumpBy(2) is undone by one shift of -5.
 */
using UnityEngine;

public class SpriteOrderBump : MonoBehaviour
{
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

		tk2dBaseSprite[] sprites = GetComponentsInChildren<tk2dBaseSprite>(true);

		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].SortingOrder += amt;
		}

		tk2dSortingOrder[] sortingOrders = GetComponentsInChildren<tk2dSortingOrder>(true);

		for (int i = 0; i < sortingOrders.Length; i++)
		{
			sortingOrders[i].GetComponent<Renderer>().sortingOrder += amt;
		}

		tk2dTextMesh[] textMeshes = GetComponentsInChildren<tk2dTextMesh>(true);

		for (int i = 0; i < textMeshes.Length; i++)
		{
			textMeshes[i].SortingOrder += amt;
		}
	}
}
