using ZalviZo;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class ThemeListDisplay
{
	// Builds one preview per theme, the default look (null) first. Theme updates stay locked while
	// the list is open, so the collection shown cannot change under it; OnDisable unlocks them.
	IEnumerator PopulateList()
	{
		m_loadingIcon.SetActive(true);

		while(!Singleton<ThemeManager>.Instance.IsLoaded())
		{
			yield return null;
		}

		Singleton<ThemeManager>.Instance.LockThemeUpdates(true);
		m_lastUnlockedTheme = Singleton<ThemeManager>.Instance.GetCurrentTheme();

		foreach(GameObject createdObject in m_createdObjects)
		{
			Destroy(createdObject);
		}
		m_createdObjects.Clear();
		m_displayObjects.Clear();
		m_themeIds.Clear();

		List<UnlockableTheme> themes = new List<UnlockableTheme>();
		themes.Add(null);
		themes.AddRange(Singleton<ThemeManager>.Instance.GetThemeCollection().GetAllThemes());

		int currentThemeIndex = 0;
		for(int i = 0; i < themes.Count; i++)
		{
			GameObject displayObject = GameObject.Instantiate(m_themePreviewDisplayPrefab) as GameObject;
			displayObject.transform.parent = m_layoutGrid.transform;

			ThemePreviewDisplay display = displayObject.GetComponent<ThemePreviewDisplay>();
			display.SetUp(themes[i], this, i);

			m_createdObjects.Add(displayObject);
			m_displayObjects.Add(display);
			m_themeIds.Add(display.ProductId);

			if(Singleton<ThemeManager>.Instance.IsCurrentTheme(themes[i]))
			{
				currentThemeIndex = i;
			}

			// One preview a frame, each loading its thumbnail.
			yield return null;
		}

		m_layoutGrid.RepositionChildren();
		m_loadingIcon.SetActive(false);

		// The previews have marked their themes as seen in the shop.
		m_shopButton.UpdateToaster();

		ScrollToIndex(currentThemeIndex);
	}
}
