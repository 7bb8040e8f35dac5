/*
 * Holds a serialized slot index and an array of category groups, exposed through read-only
 * getters.
 */
using UnityEngine;

public class AllLevelData : ScriptableObject 
{
	[SerializeField] private int m_slotIndex;
	[SerializeField] private CategoryGroup[] m_allCategories;

	public int GetSlotIndex()
	{
		return m_slotIndex;
	}

	public CategoryGroup[] GetAllCategories()
	{
		return m_allCategories;
	}
}
