/*
 * Asset holding an inspector-assigned list of unlockable themes, returned unchanged.
 */
using UnityEngine;

public class ThemeCollection : ScriptableObject
{
	[SerializeField] private UnlockableTheme[] m_themesInCollection;

	public UnlockableTheme[] GetAllThemes()
	{
		return m_themesInCollection;
	}

}
