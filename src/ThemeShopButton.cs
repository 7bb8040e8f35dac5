/*
 * Opens and closes the theme shop on clicks from any of several UI items. m_isShowing guards Show
 * and Hide so that each only acts on a real change. Disabling the button closes the shop, and each
 * click updates the new-theme toaster.
 */
using UnityEngine;
using ZalviZo;

public class ThemeShopButton : MonoBehaviour 
{
	[SerializeField]
	GameObject m_themeShopToggle;

	[SerializeField]
	tk2dUIItem[] m_uiItems;

	[SerializeField]
	GameObject m_toaster;

	bool m_isShowing = false;

	void Awake()
	{
		foreach(tk2dUIItem item in m_uiItems)
		{
			item.OnClick += Click;
		}

		UpdateToaster();
	}

	public void UpdateToaster()
	{
		// The toaster stays visible while any theme is unviewed, unseen in the shop and still
		// locked.
		m_toaster.SetActive(ThemeManager.Instance.AnyNewThemes());
	}

	void Click()
	{
		if(m_isShowing)
		{
			Hide();
		}
		else
		{
			Show();
		}

		UpdateToaster();
	}

	void OnDisable()
	{
		Hide();
	}

	public void Show()
	{
		if(!m_isShowing)
		{
			m_isShowing = true;
			m_themeShopToggle.CustomActivate(true);
		}
	}

	public void Hide()
	{
		if(m_isShowing)
		{
			m_isShowing = false;
			m_themeShopToggle.CustomActivate(false);
		}
	}
}
